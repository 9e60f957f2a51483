/*
 * Tests the mixing-pile section block, the H-steel plan and section blocks with the steel summary
 * table, and the elevation drawing, all in a document created by DocumentManager.Add rather than
 * through CadTestBase. Ref, Attrs, Content and Size read back references, attribute texts,
 * block-definition entities and extents. The elevation tests start from one ElevationDrawingParams
 * built by Elevations and change only the fields a case needs. They then check lines, symbol
 * blocks, 标高 texts and dimensions against levels worked out from P0.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using MyTool.CADMainView;
using Xunit;

namespace MyTool.Tests
{
    /// <summary>The four CadUnits methods the section and plan jobs call: the mixing-pile section block, the
    /// H-steel plan and section blocks, and the elevation lines and symbols drawn from one parameter object.</summary>
    [Collection("AutoCAD")]
    public class SectionBlockAndElevationTests
    {
        /// <summary>
        /// Each test gets a new class instance and so opens its own document, which keeps one
        /// test's entities out of the next.
        /// </summary>
        private readonly Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.Add("missing.dwg");
        private Database Db => doc.Database;
        private static readonly Point3d P0 = new Point3d(1000, 2000, 0);

        private List<Entity> Model => Db.ModelSpaceEntities.ToList();

        /// <summary>
        /// Fails unless exactly one reference with this name is in model space, so a duplicate
        /// placement is caught too.
        /// </summary>
        private BlockReference Ref(string name) => Assert.Single(Model.OfType<BlockReference>().Where(r => r.Name == name));

        private Dictionary<string, string> Attrs(BlockReference r)
        {
            // Attribute references are opened for read inside a short transaction. A repeated tag
            // would make ToDictionary throw.
            using (var tr = Db.TransactionManager.StartTransaction())
                return r.AttributeCollection.Cast<ObjectId>().Select(id => (AttributeReference)tr.GetObject(id, OpenMode.ForRead))
                    .ToDictionary(a => a.Tag, a => a.TextString);
        }

        private List<Entity> Content(BlockReference r)
        {
            // Reads the definition the reference points to, so these entities are in block
            // coordinates, not drawing coordinates.
            using (var tr = Db.TransactionManager.StartTransaction())
                return ((BlockTableRecord)tr.GetObject(r.BlockTableRecord, OpenMode.ForRead)).Cast<ObjectId>()
                    .Select(id => (Entity)tr.GetObject(id, OpenMode.ForRead)).ToList();
        }

        private static (double W, double H) Size(Entity e)
        {
            var x = e.GeometricExtents;
            return (x.MaxPoint.X - x.MinPoint.X, x.MaxPoint.Y - x.MinPoint.Y);
        }

        [Fact]
        public void JbzSectionIsAFilledPileWithItsLevels_OnceForAName()
        {
            CadUnits.CreateJBZSecPileBlock(doc.Editor, Db, "JbzS01", P0, "J1", -1.5, 12000, 850);
            // The second call reuses the name JbzS01 with other values and must not redraw. The
            // attributes below still come from the first call: -1.5 - 12 = -13.50.
            CadUnits.CreateJBZSecPileBlock(doc.Editor, Db, "JbzS01", P0, "J2", 0, 5000, 500);

            var r = Ref("JbzS01");
            Assert.Equal(P0, r.Position);
            Assert.Equal(new Dictionary<string, string> { ["桩顶标高"] = "-1.50", ["桩底标高"] = "-13.50" }, Attrs(r));
            var content = Content(r);
            // The outline is 850 wide and 12000 tall, and the circle's radius of 425 is half the
            // 850 diameter.
            Assert.Equal((850.0, 12000.0), Size(content.OfType<Polyline>().Single()));
            Assert.Single(content.OfType<Hatch>());
            Assert.Equal(425, content.OfType<Circle>().Single().Radius);
            // AttributeDefinition derives from DBText, so it is excluded to find the plain J1
            // label.
            Assert.Equal("J1", content.OfType<DBText>().Single(t => !(t is AttributeDefinition)).TextString);
        }

        [Fact]
        public void HxgPlanIsTheHSectionOfItsModel_AndTheSteelSummaryReadsIt()
        {
            CadUnits.CreateHxgPileBlock(doc, Db, doc.Editor, P0, "HxgP01", "H1", "700", -1.5, 12000, 1200, "700*300*13*24");

            var r = Ref("HxgP01");
            var outline = Content(r).OfType<Polyline>().Single();
            // The H outline for "700*300*13*24" has twelve vertices and measures 300 wide by 700
            // tall.
            Assert.Equal(12, outline.NumberOfVertices);
            Assert.Equal((300.0, 700.0), Size(outline));
            // Vertex 3 follows the spec: 13 / 2 = 6.5 from the axis and 700 / 2 - 24 = 326 up.
            Assert.Equal(new Point2d(6.5, 326), outline.GetPoint2dAt(3)); // web 13 thick, flange 24 thick

            // Queues one answer per prompt of SummarizeSteelProfileBlocks in the order it asks,
            // starting with a selection that holds just this reference.
            doc.Editor.Answer(new List<ObjectId> { r.ObjectId }, 8, 375.0, 2500.0, new Point3d(0, -20000, 0));
            CadUnits.SummarizeSteelProfileBlocks(doc, Db, doc.Editor);

            var table = Assert.Single(Model.OfType<Table>());
            // Row 1, columns 2 to 7 hold the spec with an H prefix, top -1.50, bottom -13.50,
            // length 12.00 m, spacing 1200 and a count of 1.
            Assert.Equal(new[] { "H700*300*13*24", "-1.50", "-13.50", "12.00", "1200", "1" },
                Enumerable.Range(2, 6).Select(c => table.Cells[1, c].TextString));
        }

        [Fact]
        public void HxgPlanTakesTheTypesModelWhenTheGivenOneIsUnreadable_ElseDrawsNothing()
        {
            // "N/A" cannot be read as a spec. Type 500 falls back to 500*300*13*18, while type 600
            // gets no fallback, so HxgP03 is never placed and the editor shows H型钢规格无效.
            CadUnits.CreateHxgPileBlock(doc, Db, doc.Editor, P0, "HxgP02", "H", "500", 0, 9000, 1, "N/A");
            CadUnits.CreateHxgPileBlock(doc, Db, doc.Editor, P0, "HxgP03", "H", "600", 0, 9000, 1, "N/A");

            var r = Ref("HxgP02");
            Assert.Equal("500*300*13*18", Attrs(r)["H型钢规格"]);
            Assert.Equal((300.0, 500.0), Size(Content(r).OfType<Polyline>().Single()));
            Assert.DoesNotContain(Model.OfType<BlockReference>(), b => b.Name == "HxgP03");
            Assert.Contains("H型钢规格无效", doc.Editor.Messages.ToString());
        }

        [Fact]
        public void HxgSectionIsTheSteelOfItsTypeAboveAndAlongThePile()
        {
            // A length of 12000 from a top of -1.5 gives -13.50 at the bottom, and the steel
            // outline is 700 wide, the type's depth.
            CadUnits.CreateHxgSecPileBlock(doc, Db, doc.Editor, "HxgS01", "700", 12000, -1.5, P0);

            var r = Ref("HxgS01");
            Assert.Equal(P0, r.Position);
            Assert.Equal(new Dictionary<string, string> { ["桩顶标高"] = "-1.50", ["桩底标高"] = "-13.50" }, Attrs(r));
            Assert.Equal((700.0, 12500.0), Size(Content(r).OfType<Polyline>().Single())); // 500 above the pile top
        }

        /// <summary>
        /// Base parameters: the pile top at P0 stands for level -1.5, the ground for 0, and the
        /// pile is 800 wide and 12000 long. foundationDepth is the pit depth below ground in
        /// metres.
        /// </summary>
        private CadUnits.ElevationDrawingParams Elevations(double foundationDepth) => new CadUnits.ElevationDrawingParams
        {
            Db = Db, InsertPoint = P0, PileTopElevation = -1.5, GroundElevation = 0, FoundationDepth = foundationDepth,
            Diameter = 800, PileLength = 12000, GroundSymbolBlockName = "GroundSymbol_T", PitBottomSymbolBlockName = "PitBottomSymbol_T",
        };

        private List<string> LevelTexts() =>
            Model.OfType<BlockReference>().Where(b => b.Name == "标高").Select(b => Attrs(b)["标高"]).ToList();

        [Fact]
        public void ElevationsDrawGroundPitAndPileBottomAtTheirLevels()
        {
            var p = Elevations(5);
            p.DrawJBPileDimension = true;
            p.JBLeftEdge = 200;
            p.JBRightEdge = 600;
            p.JBPileLength = 8000;
            Assert.True(CadUnits.DrawElevationLinesAndSymbolsModular(p));

            // ground 1.5 m above the pile top, pit 5 m below the ground, pile bottom 12 m below the top
            var lines = Model.OfType<Line>().Select(l => (l.StartPoint.X, l.EndPoint.X, l.StartPoint.Y)).ToList();
            // With P0.Y = 2000 as level -1.5: the ground line is at 2000 + 1500 = 3500, the pit at
            // 2000 - 3500 = -1500 and the pile bottom at 2000 - 12000 = -10000.
            Assert.Equal(new[] { (-4400.0, 600.0, 3500.0), (1400.0, 6400.0, -1500.0), (1400.0, 2900.0, -10000.0) }, lines);
            Assert.Equal(3500, Ref("GroundSymbol_T").Position.Y);
            Assert.Equal(-1500, Ref("PitBottomSymbol_T").Position.Y);
            Assert.Equal(new[] { "0.00", "-5.00", "-13.50" }, LevelTexts());
            // depths ground-pit, pit-bottom and total; the pile's width; the mixing pile's width and length
            Assert.Equal(new[] { 5000.0, 8500, 13500, 800, 400, 8000 },
                Model.OfType<RotatedDimension>().Select(d => System.Math.Round(d.Measurement, 6)));
        }

        // A block's outline in the drawing: its bottom left, bottom right and top left corners.
        private (Point3d, Point3d, Point3d) Corners(string block)
        {
            var r = Ref(block);
            var x = Content(r).OfType<Polyline>().Single().GeometricExtents;
            // The block-local extents are shifted by the insertion point, which holds only while
            // the reference is neither scaled nor rotated.
            double left = r.Position.X + x.MinPoint.X, right = r.Position.X + x.MaxPoint.X;
            double bottom = r.Position.Y + x.MinPoint.Y, top = r.Position.Y + x.MaxPoint.Y;
            return (new Point3d(left, bottom, 0), new Point3d(right, bottom, 0), new Point3d(left, top, 0));
        }

        [Fact]
        public void SmwSectionDimensionsLieOnTheMixingPileAndOnTheSteel()
        {
            // as PerformJbzHxgDrawing draws it: the 850 mixing pile hangs 12 m from the ground line (1.5 m above
            // the pile top), the 700 steel 15 m from the pile top
            CadUnits.CreateJBZSecPileBlock(doc.Editor, Db, "JbzS", new Point3d(P0.X, P0.Y + 1500, 0), "J", -1.5, 12000, 850);
            CadUnits.CreateHxgSecPileBlock(doc, Db, doc.Editor, "HxgS", "700", 15000, -1.5, P0);
            var p = Elevations(5);
            p.Diameter = 850;
            p.PileLength = 15000;
            p.ActualPileDiameter = 700;
            p.DrawJBPileDimension = true;
            p.JBPileDiameter = 850;
            p.JBPileLength = 12000;
            // In drawing X, the mixing pile spans 1000 ± 425, and the steel's right edge is 1000 +
            // 350, half of its 700 width.
            p.JBLeftEdge = P0.X - 425;
            p.JBRightEdge = P0.X + 425;
            p.ActualPileRightEdge = P0.X + 350;
            Assert.True(CadUnits.DrawElevationLinesAndSymbolsModular(p));

            var (steelLeft, steelRight, _) = Corners("HxgS");
            var (jbLeft, jbRight, jbTop) = Corners("JbzS");
            var dimensions = Model.OfType<RotatedDimension>().Select(d => (d.XLine1Point, d.XLine2Point)).ToList();
            Assert.Contains((steelLeft, steelRight), dimensions); // the steel's width at its bottom
            Assert.Contains((jbLeft, jbRight), dimensions);       // the mixing pile's width at its bottom
            Assert.Contains((jbTop, jbLeft), dimensions);         // the mixing pile's length down its left side
        }

        [Fact]
        public void ElevationsWithoutPitOrGroundLineLeaveThoseOut_AndNoParametersDrawNothing()
        {
            var p = Elevations(0);
            // With no pit and no ground line, only the pile-bottom line remains, but the ground
            // level still sets the overall dimension.
            p.DrawGroundLine = false;
            p.DrawShortSideDimension = false;
            Assert.True(CadUnits.DrawElevationLinesAndSymbolsModular(p));

            // The single line is the pile bottom at 2000 - 12000 = -10000. The 13500 is 1.5 m
            // above the top plus 12 m of pile.
            Assert.Equal(-10000, Assert.Single(Model.OfType<Line>()).StartPoint.Y);
            Assert.Equal(new[] { "-13.50" }, LevelTexts());
            Assert.Equal(13500, Assert.Single(Model.OfType<RotatedDimension>()).Measurement, 6); // ground to pile bottom

            int drawn = Model.Count;
            // A null parameter object returns false and adds no entity, which the count taken just
            // before confirms.
            Assert.False(CadUnits.DrawElevationLinesAndSymbolsModular(null));
            Assert.Equal(drawn, Model.Count);
        }
    }
}
