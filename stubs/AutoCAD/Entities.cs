// Stand-in for AutoCAD's .NET API, written for this project (runs without AutoCAD): drawable entities.
// They keep what is set on them, transform their points and report their extents.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public struct Extents3d
    {
        public Extents3d(Point3d min, Point3d max) { MinPoint = min; MaxPoint = max; }
        public Point3d MinPoint { get; private set; }
        public Point3d MaxPoint { get; private set; }

        internal static Extents3d Of(IEnumerable<Point3d> points)
        {
            var list = points.ToList();
            if (list.Count == 0) throw new Runtime.Exception("eInvalidExtents");
            return new Extents3d(new Point3d(list.Min(p => p.X), list.Min(p => p.Y), list.Min(p => p.Z)),
                                 new Point3d(list.Max(p => p.X), list.Max(p => p.Y), list.Max(p => p.Z)));
        }
    }

    public abstract class Entity : DBObject
    {
        private Color color = Color.FromColorIndex(ColorMethod.ByLayer, 256);

        public string Layer { get; set; } = "0";
        public string Linetype { get; set; } = "ByLayer";
        public double LinetypeScale { get; set; } = 1.0;
        public bool Visible { get; set; } = true;
        public Color Color { get => color; set => color = value; }
        public int ColorIndex
        {
            get => color.ColorIndex;
            set => color = value == 256 ? Color.FromColorIndex(ColorMethod.ByLayer, 256)
                         : value == 0 ? Color.FromColorIndex(ColorMethod.ByBlock, 0)
                         : Color.FromColorIndex(ColorMethod.ByAci, (short)value);
        }

        /// <summary>Takes the database's current layer.</summary>
        public void SetDatabaseDefaults(Database db)
        {
            // Only the current layer comes from db; linetype and color are fixed to ByLayer in
            // this stub, whereas AutoCAD also takes the database's current linetype, color and
            // other entity settings.
            Layer = ((LayerTableRecord)db.Clayer.Target).Name;
            Linetype = "ByLayer";
            color = Color.FromColorIndex(ColorMethod.ByLayer, 256);
        }
        public void SetDatabaseDefaults() => SetDatabaseDefaults(Database ?? throw new Runtime.Exception("eNoDatabase"));

        public void TransformBy(Matrix3d m) => Transform(m);

        public Entity GetTransformedCopy(Matrix3d m)
        {
            var copy = (Entity)Clone();
            copy.Transform(m);
            return copy;
        }

        public Extents3d GeometricExtents => Extents3d.Of(ExtentPoints());

        internal abstract void Transform(Matrix3d m);
        internal abstract IEnumerable<Point3d> ExtentPoints();

        /// <summary>Points of an arc from angle a0 counter-clockwise to a1, enough to bound it.</summary>
        internal static IEnumerable<Point3d> ArcPoints(Point3d c, double r, double a0, double a1)
        {
            while (a1 < a0) a1 += 2 * Math.PI;
            for (int i = 0; i <= 64; i++)
            {
                var a = a0 + (a1 - a0) * i / 64;
                yield return new Point3d(c.X + r * Math.Cos(a), c.Y + r * Math.Sin(a), c.Z);
            }
        }

        internal static double AngleOf(Vector3d v) { var a = Math.Atan2(v.Y, v.X); return a < 0 ? a + 2 * Math.PI : a; }
    }

    public abstract class Curve : Entity
    {
        public virtual double Area => 0;
        public virtual bool Closed { get; set; }
        public virtual Point3d StartPoint { get; set; }
        public virtual Point3d EndPoint { get; set; }
    }

    public class Line : Curve
    {
        public Line() { }
        public Line(Point3d start, Point3d end) { StartPoint = start; EndPoint = end; }
        public double Length => StartPoint.DistanceTo(EndPoint);
        public double Angle => AngleOf(EndPoint - StartPoint);
        internal override void Transform(Matrix3d m) { StartPoint = StartPoint.TransformBy(m); EndPoint = EndPoint.TransformBy(m); }
        internal override IEnumerable<Point3d> ExtentPoints() => new[] { StartPoint, EndPoint };
    }

    public class Circle : Curve
    {
        public Circle() { }
        public Circle(Point3d center, Vector3d normal, double radius) { Center = center; Normal = normal; Radius = radius; }
        public Point3d Center { get; set; }
        public Vector3d Normal { get; set; } = Vector3d.ZAxis;
        public double Radius { get; set; }
        public double Diameter { get => 2 * Radius; set => Radius = value / 2; }
        public override double Area => Math.PI * Radius * Radius;
        public override bool Closed { get => true; set { } }
        internal override void Transform(Matrix3d m)
        {
            // Radius follows the X scale only and Normal stays as it was; AutoCAD turns the normal
            // with the matrix and throws eCannotScaleNonUniformly for an unequal scaling, which
            // this stub accepts.
            Radius *= Vector3d.XAxis.TransformBy(m).Length;
            Center = Center.TransformBy(m);
        }
        /// <summary>
        /// The box is taken in the XY plane whatever Normal is, unlike AutoCAD, which bounds the
        /// circle in its own plane.
        /// </summary>
        internal override IEnumerable<Point3d> ExtentPoints() =>
            new[] { Center - new Vector3d(Radius, Radius, 0), Center + new Vector3d(Radius, Radius, 0) };
    }

    /// <summary>Circular arc, counter-clockwise from StartAngle to EndAngle (radians).</summary>
    public class Arc : Curve
    {
        public Arc() { }
        public Arc(Point3d center, double radius, double startAngle, double endAngle)
            : this(center, Vector3d.ZAxis, radius, startAngle, endAngle) { }
        public Arc(Point3d center, Vector3d normal, double radius, double startAngle, double endAngle)
        { Center = center; Normal = normal; Radius = radius; StartAngle = startAngle; EndAngle = endAngle; }

        public Point3d Center { get; set; }
        public Vector3d Normal { get; set; } = Vector3d.ZAxis;
        public double Radius { get; set; }
        public double StartAngle { get; set; }
        public double EndAngle { get; set; }
        public double TotalAngle { get { var t = EndAngle - StartAngle; while (t < 0) t += 2 * Math.PI; return t; } }
        public double Length => Radius * TotalAngle;
        public override Point3d StartPoint { get => At(StartAngle); set { } }
        public override Point3d EndPoint { get => At(EndAngle); set { } }
        /// <summary>
        /// Points are placed in the XY plane at Center's Z and Normal is stored but never used,
        /// whereas AutoCAD measures the arc's angles in the plane set by its normal.
        /// </summary>
        private Point3d At(double a) => new Point3d(Center.X + Radius * Math.Cos(a), Center.Y + Radius * Math.Sin(a), Center.Z);

        internal override void Transform(Matrix3d m)
        {
            Point3d s = StartPoint.TransformBy(m), e = EndPoint.TransformBy(m), c = Center.TransformBy(m);
            Radius *= Vector3d.XAxis.TransformBy(m).Length;
            bool mirrored = m.Determinant < 0;
            StartAngle = AngleOf((mirrored ? e : s) - c);
            EndAngle = AngleOf((mirrored ? s : e) - c);
            Center = c;
        }
        internal override IEnumerable<Point3d> ExtentPoints() => ArcPoints(Center, Radius, StartAngle, EndAngle);
    }

    /// <summary>Lightweight polyline: 2D vertices with bulges at an elevation.</summary>
    public class Polyline : Curve
    {
        private readonly List<(Point2d pt, double bulge, double sw, double ew)> vertices = new List<(Point2d, double, double, double)>();

        public Polyline() { }
        public Polyline(int vertices) { }

        public int NumberOfVertices => vertices.Count;
        public double Elevation { get; set; }
        public Vector3d Normal { get; set; } = Vector3d.ZAxis;
        /// <summary>
        /// Only the number is kept and the widths given to AddVertexAt stay as they were, unlike
        /// AutoCAD, where setting it gives every segment that width.
        /// </summary>
        public double ConstantWidth { get; set; }
        public override bool Closed { get; set; }

        public void AddVertexAt(int index, Point2d pt, double bulge, double startWidth, double endWidth) =>
            vertices.Insert(index, (pt, bulge, startWidth, endWidth));
        public Point2d GetPoint2dAt(int index) => vertices[index].pt;
        public Point3d GetPoint3dAt(int index) => new Point3d(vertices[index].pt.X, vertices[index].pt.Y, Elevation);
        public override Point3d StartPoint { get => GetPoint3dAt(0); set { } }
        public override Point3d EndPoint { get => GetPoint3dAt(Closed ? 0 : vertices.Count - 1); set { } }

        public double Length
        {
            get
            {
                double len = 0;
                int n = Closed ? vertices.Count : vertices.Count - 1;
                for (int i = 0; i < n; i++)
                {
                    var a = vertices[i]; var b = vertices[(i + 1) % vertices.Count];
                    double chord = a.pt.GetDistanceTo(b.pt);
                    if (a.bulge == 0) len += chord;
                    else { double th = 4 * Math.Atan(Math.Abs(a.bulge)); len += chord / (2 * Math.Sin(th / 2)) * th; }
                }
                return len;
            }
        }

        /// <summary>Area enclosed by the straight segments (shoelace), as for a closed outline.</summary>
        public override double Area
        {
            get
            {
                // Bulged segments count as straight chords in this stub, unlike AutoCAD, whose
                // polyline area includes the arc segments.
                double s = 0;
                for (int i = 0; i < vertices.Count; i++)
                {
                    var a = vertices[i].pt; var b = vertices[(i + 1) % vertices.Count].pt;
                    s += a.X * b.Y - b.X * a.Y;
                }
                return Math.Abs(s) / 2;
            }
        }

        internal override void Transform(Matrix3d m)
        {
            bool mirrored = m.Determinant < 0;
            for (int i = 0; i < vertices.Count; i++)
            {
                var v = vertices[i];
                var p = GetPoint3dAt(i).TransformBy(m);
                vertices[i] = (new Point2d(p.X, p.Y), mirrored ? -v.bulge : v.bulge, v.sw, v.ew);
            }
            if (vertices.Count > 0) Elevation = new Point3d(0, 0, Elevation).TransformBy(m).Z;
        }

        internal override IEnumerable<Point3d> ExtentPoints()
        {
            for (int i = 0; i < vertices.Count; i++)
            {
                yield return GetPoint3dAt(i);
                var v = vertices[i];
                if (v.bulge != 0 && (Closed || i < vertices.Count - 1))
                {
                    var a = GetPoint3dAt(i); var b = GetPoint3dAt((i + 1) % vertices.Count);
                    double th = 4 * Math.Atan(v.bulge), chord = a.DistanceTo(b), r = chord / (2 * Math.Sin(Math.Abs(th) / 2));
                    var mid = a + (b - a) / 2;
                    var perp = new Vector3d(-(b - a).Y, (b - a).X, 0).GetNormal();
                    var c = mid + perp * (r * Math.Cos(Math.Abs(th) / 2) * Math.Sign(v.bulge));
                    double sa = AngleOf(a - c), ea = AngleOf(b - c);
                    foreach (var p in v.bulge > 0 ? ArcPoints(c, r, sa, ea) : ArcPoints(c, r, ea, sa)) yield return p;
                }
            }
        }
    }

    public enum AttachmentPoint
    {
        TopLeft = 1, TopCenter = 2, TopRight = 3, MiddleLeft = 4, MiddleCenter = 5, MiddleRight = 6,
        BottomLeft = 7, BottomCenter = 8, BottomRight = 9, BaseLeft = 10, BaseCenter = 11, BaseRight = 12,
        BaseAlign = 13, BottomAlign = 14, MiddleAlign = 15, TopAlign = 16, BaseFit = 17, BottomFit = 18,
        MiddleFit = 19, TopFit = 20, BaseMid = 21, BottomMid = 22, MiddleMid = 23, TopMid = 24
    }

    public enum TextHorizontalMode { TextLeft = 0, TextCenter = 1, TextRight = 2, TextAlign = 3, TextMid = 4, TextFit = 5 }
    public enum TextVerticalMode { TextBase = 0, TextBottom = 1, TextVerticalMid = 2, TextTop = 3 }

    /// <summary>Single-line text.</summary>
    public class DBText : Entity
    {
        public Point3d Position { get; set; }
        public Point3d AlignmentPoint { get; set; }
        public double Height { get; set; } = 2.5;
        public double WidthFactor { get; set; } = 1.0;
        public double Rotation { get; set; }
        public string TextString { get; set; } = "";
        public ObjectId TextStyleId { get; set; }
        public TextHorizontalMode HorizontalMode { get; set; }
        public TextVerticalMode VerticalMode { get; set; }

        public AttachmentPoint Justify
        {
            // Always reads BaseLeft whatever the modes are, unlike AutoCAD, which reports the
            // justification that HorizontalMode and VerticalMode give.
            get => AttachmentPoint.BaseLeft;
            set
            {
                switch (value)
                {
                    case AttachmentPoint.TopLeft: case AttachmentPoint.MiddleLeft: case AttachmentPoint.BottomLeft: case AttachmentPoint.BaseLeft:
                        HorizontalMode = TextHorizontalMode.TextLeft; break;
                    case AttachmentPoint.TopRight: case AttachmentPoint.MiddleRight: case AttachmentPoint.BottomRight: case AttachmentPoint.BaseRight:
                        HorizontalMode = TextHorizontalMode.TextRight; break;
                    // BaseAlign and BaseFit also fall here and become TextCenter, whereas AutoCAD
                    // gives them TextAlign and TextFit.
                    default: HorizontalMode = TextHorizontalMode.TextCenter; break;
                }
                switch (value)
                {
                    case AttachmentPoint.TopLeft: case AttachmentPoint.TopCenter: case AttachmentPoint.TopRight:
                        VerticalMode = TextVerticalMode.TextTop; break;
                    case AttachmentPoint.MiddleLeft: case AttachmentPoint.MiddleCenter: case AttachmentPoint.MiddleRight:
                        VerticalMode = TextVerticalMode.TextVerticalMid; break;
                    case AttachmentPoint.BottomLeft: case AttachmentPoint.BottomCenter: case AttachmentPoint.BottomRight:
                        VerticalMode = TextVerticalMode.TextBottom; break;
                    default: VerticalMode = TextVerticalMode.TextBase; break;
                }
            }
        }

        internal override void Transform(Matrix3d m)
        {
            var dir = new Vector3d(Math.Cos(Rotation), Math.Sin(Rotation), 0).TransformBy(m);
            Height *= Vector3d.YAxis.TransformBy(m).Length;
            Position = Position.TransformBy(m);
            AlignmentPoint = AlignmentPoint.TransformBy(m);
            Rotation = AngleOf(m.Determinant < 0 ? -dir : dir);
        }

        /// <summary>The text's box, estimated at one height per character along its direction.</summary>
        internal override IEnumerable<Point3d> ExtentPoints()
        {
            bool aligned = HorizontalMode != TextHorizontalMode.TextLeft || VerticalMode != TextVerticalMode.TextBase;
            var basePt = aligned ? AlignmentPoint : Position;
            double w = Height * WidthFactor * Math.Max(1, (TextString ?? "").Length);
            var u = new Vector3d(Math.Cos(Rotation), Math.Sin(Rotation), 0);
            var v = new Vector3d(-u.Y, u.X, 0);
            double x0 = HorizontalMode == TextHorizontalMode.TextLeft ? 0 : HorizontalMode == TextHorizontalMode.TextRight ? -w : -w / 2;
            double y0 = VerticalMode == TextVerticalMode.TextTop ? -Height : VerticalMode == TextVerticalMode.TextVerticalMid || HorizontalMode == TextHorizontalMode.TextMid ? -Height / 2 : 0;
            foreach (var dx in new[] { x0, x0 + w })
                foreach (var dy in new[] { y0, y0 + Height })
                    yield return basePt + u * dx + v * dy;
        }
    }

    /// <summary>Attribute template of a block definition.</summary>
    public class AttributeDefinition : DBText
    {
        public AttributeDefinition() { }
        public AttributeDefinition(Point3d position, string text, string tag, string prompt, ObjectId style)
        { Position = position; TextString = text; Tag = tag; Prompt = prompt; TextStyleId = style; }
        public string Tag { get; set; } = "";
        public string Prompt { get; set; } = "";
        public bool Constant { get; set; }
        public bool Invisible { get; set; }
        public bool Preset { get; set; }
        public bool Verifiable { get; set; }
    }

    /// <summary>Attribute value carried by a block reference.</summary>
    public class AttributeReference : DBText
    {
        public string Tag { get; set; } = "";
        public bool Invisible { get; set; }

        /// <summary>Takes tag, value and text settings of the definition, placed by the block's transform.</summary>
        public void SetAttributeFromBlock(AttributeDefinition def, Matrix3d blockTransform)
        {
            Tag = def.Tag;
            TextString = def.TextString;
            Invisible = def.Invisible;
            Height = def.Height; WidthFactor = def.WidthFactor; Rotation = def.Rotation;
            HorizontalMode = def.HorizontalMode; VerticalMode = def.VerticalMode; TextStyleId = def.TextStyleId;
            Layer = def.Layer; Color = def.Color;
            Position = def.Position; AlignmentPoint = def.AlignmentPoint;
            Transform(blockTransform);
        }
    }

    /// <summary>The attribute references of a block reference (by id).</summary>
    public sealed class AttributeCollection : IEnumerable
    {
        private readonly BlockReference owner;
        internal readonly List<ObjectId> Ids = new List<ObjectId>();
        internal AttributeCollection(BlockReference owner) { this.owner = owner; }

        public ObjectId AppendAttribute(AttributeReference attribute)
        {
            var db = owner.Database ?? throw new Runtime.Exception("eNoDatabase");
            var id = db.Register(attribute);
            attribute.OwnerId = owner.ObjectId;
            Ids.Add(id);
            return id;
        }

        public int Count => Ids.Count;
        public ObjectId this[int index] => Ids[index];
        public IEnumerator GetEnumerator() => Ids.ToList().GetEnumerator();
    }

    /// <summary>An insert of a block definition at a position, rotation and scale.</summary>
    public class BlockReference : Entity
    {
        private AttributeCollection attributes;

        public BlockReference(Point3d position, ObjectId blockTableRecord)
        {
            Position = position;
            BlockTableRecord = blockTableRecord;
        }

        public Point3d Position { get; set; }
        public double Rotation { get; set; }
        public Scale3d ScaleFactors { get; set; } = new Scale3d(1);
        public Vector3d Normal { get; set; } = Vector3d.ZAxis;
        public ObjectId BlockTableRecord { get; set; }
        public string Name => (BlockTableRecord.Target as BlockTableRecord)?.Name ?? "";
        public AttributeCollection AttributeCollection => attributes ?? (attributes = new AttributeCollection(this));

        /// <summary>Block coordinates → drawing: scale, then rotate about Z, then move to Position.</summary>
        public Matrix3d BlockTransform
        {
            get
            {
                var origin = (BlockTableRecord.Target as BlockTableRecord)?.Origin ?? Point3d.Origin;
                var s = ScaleFactors;
                return Matrix3d.Displacement(Position - Point3d.Origin)
                       * Matrix3d.Rotation(Rotation, Vector3d.ZAxis, Point3d.Origin)
                       * ScaleMatrix(s.X, s.Y, s.Z)
                       * Matrix3d.Displacement(Point3d.Origin - origin);
            }
        }

        /// <summary>
        /// Only |y| sets the size, and a negative x adds a mirror that flips x; the size of x and
        /// all of z are dropped, so BlockTransform scales uniformly in this stub, whereas AutoCAD's
        /// applies each of ScaleFactors.
        /// </summary>
        private static Matrix3d ScaleMatrix(double x, double y, double z)
        {
            // a non-uniform scaling built from the public operations: mirror when x < 0
            var m = Matrix3d.Scaling(Math.Abs(y), Point3d.Origin);
            if (x < 0) m = Matrix3d.Mirroring(new Line3d(Point3d.Origin, Vector3d.YAxis)) * m;
            return m;
        }

        public override object Clone()
        {
            var copy = (BlockReference)base.Clone();
            copy.attributes = null;
            return copy;
        }

        internal override void Transform(Matrix3d m)
        {
            var x = new Vector3d(Math.Cos(Rotation), Math.Sin(Rotation), 0).TransformBy(m);
            var y = new Vector3d(-Math.Sin(Rotation), Math.Cos(Rotation), 0).TransformBy(m);
            bool flip = (ScaleFactors.X < 0) != (x.CrossProduct(y).Z < 0);
            double k = x.Length;
            Position = Position.TransformBy(m);
            Rotation = AngleOf(x.CrossProduct(y).Z < 0 ? -x : x);
            double sx = Math.Abs(ScaleFactors.X) * k, sy = Math.Abs(ScaleFactors.Y) * k, sz = Math.Abs(ScaleFactors.Z) * k;
            ScaleFactors = new Scale3d(flip ? -sx : sx, sy, sz);
            if (attributes != null)
                foreach (ObjectId id in attributes) ((Entity)id.Target).Transform(m);
        }

        internal override IEnumerable<Point3d> ExtentPoints()
        {
            var points = new List<Point3d>();
            if (BlockTableRecord.Target is BlockTableRecord btr)
            {
                var t = BlockTransform;
                foreach (var e in btr.Entities)
                    if (!(e is AttributeDefinition ad && (ad.Constant == false)))
                        points.AddRange(e.ExtentPoints().Select(p => p.TransformBy(t)));
            }
            if (attributes != null)
                foreach (ObjectId id in attributes) points.AddRange(((Entity)id.Target).ExtentPoints());
            if (points.Count == 0) points.Add(Position);
            return points;
        }
    }

    /// <summary>Multi-line text.</summary>
    public class MText : Entity
    {
        public Point3d Location { get; set; }
        public string Contents { get; set; } = "";
        /// <summary>
        /// Returns Contents as it stands, format codes included, unlike AutoCAD, whose Text gives
        /// the string without them.
        /// </summary>
        public string Text => Contents;
        public double TextHeight { get; set; } = 2.5;
        public double Width { get; set; }
        public double Rotation { get; set; }
        public AttachmentPoint Attachment { get; set; } = AttachmentPoint.TopLeft;
        public ObjectId TextStyleId { get; set; }

        internal override void Transform(Matrix3d m)
        {
            var dir = new Vector3d(Math.Cos(Rotation), Math.Sin(Rotation), 0).TransformBy(m);
            TextHeight *= dir.Length;
            Location = Location.TransformBy(m);
            Rotation = AngleOf(m.Determinant < 0 ? -dir : dir);
        }

        internal override IEnumerable<Point3d> ExtentPoints()
        {
            // The box is centred on Location and ignores Attachment and Rotation, unlike AutoCAD,
            // whose extents follow the attachment point and the text's rotation.
            double w = Width > 0 ? Width : TextHeight * Math.Max(1, (Contents ?? "").Length);
            return new[] { Location - new Vector3d(w, TextHeight, 0), Location + new Vector3d(w, TextHeight, 0) };
        }
    }

    public enum ContentType { NoneContent = 0, BlockContent = 1, MTextContent = 2, ToleranceContent = 3 }
    public enum TextAttachmentType { AttachmentTopOfTop = 0, AttachmentMiddle = 3, AttachmentBottomOfBottom = 8, AttachmentCenter = 9 }

    /// <summary>Multileader: leaders (each with lines of vertices) pointing at an MText.</summary>
    public class MLeader : Entity
    {
        private readonly List<List<Point3d>> lines = new List<List<Point3d>>();
        private readonly List<int> leaders = new List<int>();

        public ContentType ContentType { get; set; } = ContentType.MTextContent;
        public MText MText { get; set; }
        public ObjectId ArrowSymbolId { get; set; }
        public TextAttachmentType TextAttachmentType { get; set; }
        public bool EnableDogleg { get; set; }
        public bool EnableLanding { get; set; }
        public double ArrowSize { get; set; } = 4;
        public double DoglegLength { get; set; } = 8;
        public double LandingGap { get; set; } = 2;

        public int AddLeader() { leaders.Add(leaders.Count); return leaders.Count - 1; }
        /// <summary>
        /// leaderIndex is ignored, so lines belong to no leader in this stub; AutoCAD adds the line
        /// to the given leader.
        /// </summary>
        public int AddLeaderLine(int leaderIndex) { lines.Add(new List<Point3d>()); return lines.Count - 1; }
        public void AddFirstVertex(int lineIndex, Point3d point) => lines[lineIndex].Insert(0, point);
        public void AddLastVertex(int lineIndex, Point3d point) => lines[lineIndex].Add(point);

        public override object Clone()
        {
            var copy = (MLeader)base.Clone();
            copy.GetType().GetField(nameof(lines), System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                .SetValue(copy, lines.Select(l => l.ToList()).ToList());
            copy.MText = (MText)MText?.Clone();
            return copy;
        }

        internal override void Transform(Matrix3d m)
        {
            foreach (var l in lines)
                for (int i = 0; i < l.Count; i++) l[i] = l[i].TransformBy(m);
            MText?.Transform(m);
        }

        internal override IEnumerable<Point3d> ExtentPoints() =>
            lines.SelectMany(l => l).Concat(MText != null ? MText.ExtentPoints() : Enumerable.Empty<Point3d>());
    }

    public enum HatchLoopTypes { Default = 0, External = 1, Polyline = 2, Outermost = 16 }
    public enum HatchPatternType { UserDefined = 0, PreDefined = 1, CustomDefined = 2 }

    /// <summary>Hatch filling the loops given by boundary curves.</summary>
    public class Hatch : Entity
    {
        private readonly List<ObjectId> boundary = new List<ObjectId>();
        public HatchPatternType PatternType { get; private set; }
        public string PatternName { get; private set; } = "";
        public double PatternScale { get; set; } = 1;
        public int NumberOfLoops { get; private set; }
        public bool Evaluated { get; private set; }

        public void SetHatchPattern(HatchPatternType type, string name) { PatternType = type; PatternName = name; }
        public void AppendLoop(HatchLoopTypes type, ObjectIdCollection ids)
        {
            foreach (ObjectId id in ids) boundary.Add(id);
            NumberOfLoops++;
        }
        /// <summary>
        /// Only checks that a loop exists and sets Evaluated, ignoring the argument; no pattern
        /// lines are computed, whereas AutoCAD builds the hatch geometry here.
        /// </summary>
        public void EvaluateHatch(bool underEstimateNumLines)
        {
            if (NumberOfLoops == 0) throw new Runtime.Exception("eInvalidInput");
            Evaluated = true;
        }

        public override object Clone()
        {
            var copy = (Hatch)base.Clone();
            copy.GetType().GetField(nameof(boundary), System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                .SetValue(copy, boundary.ToList());
            return copy;
        }

        /// <summary>
        /// Does nothing, so TransformBy and GetTransformedCopy leave a hatch where it was, unlike
        /// AutoCAD, which moves its loops and pattern.
        /// </summary>
        internal override void Transform(Matrix3d m) { }
        internal override IEnumerable<Point3d> ExtentPoints() =>
            boundary.Where(i => i.Target is Entity).SelectMany(i => ((Entity)i.Target).ExtentPoints());
    }

    public abstract class Dimension : Entity
    {
        public ObjectId DimensionStyle { get; set; }
        public string DimensionText { get; set; } = "";
        public Point3d TextPosition { get; set; }
        public double Dimasz { get; set; } = 2.5;
        public double Dimdle { get; set; }
        public double Dimexe { get; set; } = 1.25;
        public double Dimexo { get; set; } = 0.625;
        public double Dimtxt { get; set; } = 2.5;
        public abstract double Measurement { get; }
    }

    /// <summary>Linear dimension measured along the Rotation direction.</summary>
    public class RotatedDimension : Dimension
    {
        public RotatedDimension() { }
        public RotatedDimension(double rotation, Point3d line1Point, Point3d line2Point, Point3d dimLinePoint, string dimText, ObjectId dimStyle)
        { Rotation = rotation; XLine1Point = line1Point; XLine2Point = line2Point; DimLinePoint = dimLinePoint; DimensionText = dimText; DimensionStyle = dimStyle; }

        public double Rotation { get; set; }
        public Point3d XLine1Point { get; set; }
        public Point3d XLine2Point { get; set; }
        public Point3d DimLinePoint { get; set; }
        public override double Measurement =>
            Math.Abs((XLine2Point - XLine1Point).DotProduct(new Vector3d(Math.Cos(Rotation), Math.Sin(Rotation), 0)));

        internal override void Transform(Matrix3d m)
        {
            var dir = new Vector3d(Math.Cos(Rotation), Math.Sin(Rotation), 0).TransformBy(m);
            XLine1Point = XLine1Point.TransformBy(m); XLine2Point = XLine2Point.TransformBy(m);
            DimLinePoint = DimLinePoint.TransformBy(m); TextPosition = TextPosition.TransformBy(m);
            Rotation = AngleOf(dir);
        }
        internal override IEnumerable<Point3d> ExtentPoints() => new[] { XLine1Point, XLine2Point, DimLinePoint };
    }
}
