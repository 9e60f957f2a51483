// Stand-in for AutoCAD's .NET API, written for this project (runs without AutoCAD): Geometry namespace.
// Points, vectors and 4x4 matrices with the real arithmetic (displacement, rotation, mirroring, scaling).
using System;

namespace Autodesk.AutoCAD.Geometry
{
    /// <summary>
    /// Points and vectors are immutable structs, and every transform goes through Matrix3d.Apply: a
    /// point takes the matrix's fourth column as translation and a vector ignores it, so a
    /// displacement moves points but leaves directions unchanged. Rotation and mirroring fill that
    /// column so that the centre or line point maps to itself.
    /// </summary>
    public struct Point2d
    {
        public Point2d(double x, double y) { X = x; Y = y; }
        public double X { get; }
        public double Y { get; }
        public double GetDistanceTo(Point2d p) => Math.Sqrt((X - p.X) * (X - p.X) + (Y - p.Y) * (Y - p.Y));
        public override string ToString() => $"({X},{Y})";
    }

    public struct Point3d : IEquatable<Point3d>
    {
        public Point3d(double x, double y, double z) { X = x; Y = y; Z = z; }
        public double X { get; }
        public double Y { get; }
        public double Z { get; }
        public static Point3d Origin => new Point3d(0, 0, 0);

        public static Point3d operator +(Point3d p, Vector3d v) => new Point3d(p.X + v.X, p.Y + v.Y, p.Z + v.Z);
        public static Point3d operator -(Point3d p, Vector3d v) => new Point3d(p.X - v.X, p.Y - v.Y, p.Z - v.Z);
        public static Vector3d operator -(Point3d a, Point3d b) => new Vector3d(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
        public static bool operator ==(Point3d a, Point3d b) => a.Equals(b);
        public static bool operator !=(Point3d a, Point3d b) => !a.Equals(b);

        public Point3d Add(Vector3d v) => this + v;
        public double DistanceTo(Point3d p) => (p - this).Length;
        public Point3d TransformBy(Matrix3d m) => m.Apply(this);

        public bool Equals(Point3d p) => X == p.X && Y == p.Y && Z == p.Z;
        public override bool Equals(object obj) => obj is Point3d p && Equals(p);
        public override int GetHashCode() => X.GetHashCode() ^ (Y.GetHashCode() * 397) ^ (Z.GetHashCode() * 17);
        public override string ToString() => $"({X},{Y},{Z})";
    }

    public struct Vector3d
    {
        public Vector3d(double x, double y, double z) { X = x; Y = y; Z = z; }
        public double X { get; }
        public double Y { get; }
        public double Z { get; }
        public static Vector3d XAxis => new Vector3d(1, 0, 0);
        public static Vector3d YAxis => new Vector3d(0, 1, 0);
        public static Vector3d ZAxis => new Vector3d(0, 0, 1);

        public double Length => Math.Sqrt(X * X + Y * Y + Z * Z);
        public Vector3d GetNormal() { var l = Length; return l == 0 ? this : this / l; }
        public double DotProduct(Vector3d v) => X * v.X + Y * v.Y + Z * v.Z;
        public Vector3d CrossProduct(Vector3d v) => new Vector3d(Y * v.Z - Z * v.Y, Z * v.X - X * v.Z, X * v.Y - Y * v.X);
        public Vector3d Negate() => -this;
        public Vector3d TransformBy(Matrix3d m) => m.Apply(this);

        public static Vector3d operator +(Vector3d a, Vector3d b) => new Vector3d(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
        public static Vector3d operator -(Vector3d a, Vector3d b) => new Vector3d(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
        public static Vector3d operator -(Vector3d a) => new Vector3d(-a.X, -a.Y, -a.Z);
        public static Vector3d operator *(Vector3d a, double s) => new Vector3d(a.X * s, a.Y * s, a.Z * s);
        public static Vector3d operator *(double s, Vector3d a) => a * s;
        public static Vector3d operator /(Vector3d a, double s) => new Vector3d(a.X / s, a.Y / s, a.Z / s);
        public override string ToString() => $"({X},{Y},{Z})";
    }

    public struct Scale3d
    {
        public Scale3d(double factor) : this(factor, factor, factor) { }
        public Scale3d(double x, double y, double z) { X = x; Y = y; Z = z; }
        public double X { get; }
        public double Y { get; }
        public double Z { get; }
    }

    /// <summary>Infinite line through a point along a direction.</summary>
    public class Line3d
    {
        public Line3d(Point3d p1, Point3d p2) : this(p1, p2 - p1) { }
        public Line3d(Point3d point, Vector3d direction) { PointOnLine = point; Direction = direction.GetNormal(); }
        public Point3d PointOnLine { get; }
        public Vector3d Direction { get; }
    }

    /// <summary>The circular arc through three points (in the XY plane of the points' Z).</summary>
    public class CircularArc3d
    {
        /// <summary>
        /// Only the X and Y of the three points are used. The centre takes the start point's Z, and
        /// the normal is always plus or minus the Z axis. Three points that do not lie in one XY
        /// plane therefore give a different arc in this stub than in AutoCAD, which fits the arc in
        /// the plane through all three points.
        /// </summary>
        public CircularArc3d(Point3d start, Point3d mid, Point3d end)
        {
            double ax = start.X, ay = start.Y, bx = mid.X, by = mid.Y, cx = end.X, cy = end.Y;
            double d = 2 * (ax * (by - cy) + bx * (cy - ay) + cx * (ay - by));
            if (Math.Abs(d) < 1e-12) throw new ArgumentException("三点共线，无法构成圆弧");
            double a2 = ax * ax + ay * ay, b2 = bx * bx + by * by, c2 = cx * cx + cy * cy;
            Center = new Point3d((a2 * (by - cy) + b2 * (cy - ay) + c2 * (ay - by)) / d,
                                 (a2 * (cx - bx) + b2 * (ax - cx) + c2 * (bx - ax)) / d, start.Z);
            Radius = Center.DistanceTo(new Point3d(ax, ay, start.Z));
            // d > 0: the points turn counter-clockwise, the arc runs start → end; else end → start.
            Normal = d > 0 ? Vector3d.ZAxis : -Vector3d.ZAxis;
            StartPoint = start;
            EndPoint = end;
        }
        public Point3d Center { get; }
        public double Radius { get; }
        public Vector3d Normal { get; }
        public Point3d StartPoint { get; }
        public Point3d EndPoint { get; }
    }

    /// <summary>Homogeneous 4x4 matrix acting on column vectors (p' = M·p).</summary>
    public struct Matrix3d
    {
        private readonly double[] m; // row-major, null means identity

        private Matrix3d(double[] values) { m = values; }
        private double this[int r, int c] => m == null ? (r == c ? 1 : 0) : m[r * 4 + c];


        public static Matrix3d Displacement(Vector3d v) =>
            new Matrix3d(new double[] { 1, 0, 0, v.X, 0, 1, 0, v.Y, 0, 0, 1, v.Z, 0, 0, 0, 1 });

        public static Matrix3d Scaling(double s, Point3d center) =>
            new Matrix3d(new double[] { s, 0, 0, center.X * (1 - s), 0, s, 0, center.Y * (1 - s), 0, 0, s, center.Z * (1 - s), 0, 0, 0, 1 });

        /// <summary>Rotation by angle (radians, right-handed) about the axis through center.</summary>
        public static Matrix3d Rotation(double angle, Vector3d axis, Point3d center)
        {
            var u = axis.GetNormal();
            double c = Math.Cos(angle), s = Math.Sin(angle), t = 1 - c;
            double x = u.X, y = u.Y, z = u.Z;
            var r = new double[]
            {
                t * x * x + c, t * x * y - s * z, t * x * z + s * y, 0,
                t * x * y + s * z, t * y * y + c, t * y * z - s * x, 0,
                t * x * z - s * y, t * y * z + s * x, t * z * z + c, 0,
                0, 0, 0, 1
            };
            return WithFixedPoint(r, center);
        }

        /// <summary>Mirror image about a line: the reflection across the plane holding the line and the Z axis
        /// (for a line in the XY plane this is the drawing's mirror; a line along Z mirrors through it).</summary>
        public static Matrix3d Mirroring(Line3d line)
        {
            var d = line.Direction;
            var n = d.CrossProduct(Vector3d.ZAxis);
            if (n.Length < 1e-12) n = d.CrossProduct(Vector3d.XAxis);
            n = n.GetNormal();
            var r = new double[]
            {
                1 - 2 * n.X * n.X, -2 * n.X * n.Y, -2 * n.X * n.Z, 0,
                -2 * n.Y * n.X, 1 - 2 * n.Y * n.Y, -2 * n.Y * n.Z, 0,
                -2 * n.Z * n.X, -2 * n.Z * n.Y, 1 - 2 * n.Z * n.Z, 0,
                0, 0, 0, 1
            };
            return WithFixedPoint(r, line.PointOnLine);
        }

        private static Matrix3d WithFixedPoint(double[] r, Point3d p)
        {
            // translation t = p - R·p keeps p in place
            for (int i = 0; i < 3; i++)
                r[i * 4 + 3] = (i == 0 ? p.X : i == 1 ? p.Y : p.Z) - (r[i * 4] * p.X + r[i * 4 + 1] * p.Y + r[i * 4 + 2] * p.Z);
            return new Matrix3d(r);
        }

        public static Matrix3d operator *(Matrix3d a, Matrix3d b)
        {
            var r = new double[16];
            for (int i = 0; i < 4; i++)
                for (int j = 0; j < 4; j++)
                    for (int k = 0; k < 4; k++)
                        r[i * 4 + j] += a[i, k] * b[k, j];
            return new Matrix3d(r);
        }


        /// <summary>Determinant of the linear part (negative for a mirroring).</summary>
        public double Determinant =>
            this[0, 0] * (this[1, 1] * this[2, 2] - this[1, 2] * this[2, 1])
            - this[0, 1] * (this[1, 0] * this[2, 2] - this[1, 2] * this[2, 0])
            + this[0, 2] * (this[1, 0] * this[2, 1] - this[1, 1] * this[2, 0]);

        internal Point3d Apply(Point3d p) => new Point3d(
            this[0, 0] * p.X + this[0, 1] * p.Y + this[0, 2] * p.Z + this[0, 3],
            this[1, 0] * p.X + this[1, 1] * p.Y + this[1, 2] * p.Z + this[1, 3],
            this[2, 0] * p.X + this[2, 1] * p.Y + this[2, 2] * p.Z + this[2, 3]);

        internal Vector3d Apply(Vector3d v) => new Vector3d(
            this[0, 0] * v.X + this[0, 1] * v.Y + this[0, 2] * v.Z,
            this[1, 0] * v.X + this[1, 1] * v.Y + this[1, 2] * v.Z,
            this[2, 0] * v.X + this[2, 1] * v.Y + this[2, 2] * v.Z);
    }
}

namespace Autodesk.AutoCAD.Colors
{
    public enum ColorMethod { ByLayer = 192, ByBlock = 193, ByColor = 194, ByAci = 195, None = 200 }

    public sealed class Color
    {
        private Color(ColorMethod method, short index, byte r, byte g, byte b)
        { ColorMethod = method; ColorIndex = index; Red = r; Green = g; Blue = b; }

        public ColorMethod ColorMethod { get; }
        public short ColorIndex { get; }
        public byte Red { get; }
        public byte Green { get; }
        public byte Blue { get; }

        public static Color FromColorIndex(ColorMethod method, short index) =>
            new Color(method, method == ColorMethod.ByLayer ? (short)256 : method == ColorMethod.ByBlock ? (short)0 : index, 0, 0, 0);

        public static Color FromRgb(byte red, byte green, byte blue) => new Color(ColorMethod.ByColor, -1, red, green, blue);

        public override string ToString() => ColorMethod == ColorMethod.ByColor ? $"{Red},{Green},{Blue}" : ColorIndex.ToString();
    }
}
