/*
 * Checks that each CadUnits drawing job puts the expected entities into the drawing, reading them
 * back through the CadTestBase helpers BlockContent, Refs, Attrs and Model. Jobs that prompt the
 * user get their answer queued beforehand with Ed.Answer. With nothing queued the prompt is
 * cancelled, and the last well test relies on that. The support-beam test also builds a throwaway
 * SQLite database, so the job can read the supports stored for a profile.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using MyTool.CADMainView;
using Xunit;

namespace MyTool.Tests
{
    /// <summary>The other drawing jobs each draw what their inputs say.</summary>
    [Collection("AutoCAD")]
    public class DrawingJobTests : CadTestBase
    {
        [Fact]
        public void SoilColumnWritesEachLayer()
        {
            // The table has nine columns and a blank first row. Each row after it holds one soil
            // layer: its number, its name, four numbers and three empty cells.
            var table = new CadUnits.Table();
            for (int i = 0; i < 9; i++) table.Columns.Add("");
            table.AddRow("", "", "", "", "", "", "", "", "");
            table.AddRow("①", "杂填土", 2.5, 18.0, 10.0, 12.0, "", "", "");
            table.AddRow("②", "粉质黏土", 4.0, 19.0, 20.0, 15.0, "", "", "");
            CadUnits.DrawSoilColumInformation(Doc, Db, Ed, "Soil01", table, P0, 5.0, true);

            var texts = BlockContent("Soil01").OfType<DBText>().Select(t => t.TextString).ToList();
            Assert.Contains("杂填土", texts);
            Assert.Contains("粉质黏土", texts);
            // The strength text is built from the fifth and sixth values of the second layer row
            // (20.0 and 15.0), and only one reference of the column block may be placed.
            Assert.Contains("c=20kPa,φ=15°", texts);
            Assert.Single(Refs("Soil01"));
        }

        [Fact]
        public void QlwlBeamIsItsWidthByHeight()
        {
            CadUnits.CreateQLWLBeam(Doc, Db, Ed, P0, 800, 1200, "QLWL01");

            var ext = Assert.Single(Refs("QLWL01")).GeometricExtents;
            // The extents are compared with "at least", so extra lines drawn around the 800 by
            // 1200 beam outline still pass.
            Assert.True(ext.MaxPoint.X - ext.MinPoint.X >= 800 && ext.MaxPoint.Y - ext.MinPoint.Y >= 1200);
        }

        [Fact]
        public void WellsFillTheBoundaryOnTheirGrid()
        {
            var pl = new Polyline();
            pl.AddVertexAt(0, new Point2d(0, 0), 0, 0, 0);
            pl.AddVertexAt(1, new Point2d(60000, 0), 0, 0, 0);
            pl.AddVertexAt(2, new Point2d(60000, 40000), 0, 0, 0);
            pl.AddVertexAt(3, new Point2d(0, 40000), 0, 0, 0);
            pl.Closed = true;
            using (var tr = Db.TransactionManager.StartTransaction())
            {
                // Queues the new closed rectangle's ObjectId as the answer to the boundary pick
                // that AutoPlaceWells makes.
                Ed.Answer(((BlockTableRecord)tr.GetObject(Db.CurrentSpaceId, OpenMode.ForWrite)).AppendEntity(pl));
                tr.Commit();
            }
            CadUnits.AutoPlaceWells(Doc, Db, Ed, 400, "方形", "JS", "红色", 0.1); // 400 m² → 20 m grid

            var wells = Model.OfType<BlockReference>().ToList();
            // Six wells means the 60000 by 40000 rectangle holds three by two cells of 20000. The
            // well at (40000, 20000) carries the prefix and the number 6.
            Assert.Equal(6, wells.Count);
            Assert.Contains(wells, w => w.Position == new Point3d(40000, 20000, 0) && Attrs(w).Values.Single() == "JS 6");
        }

        [Fact]
        public void SlopeStepsDownByItsData()
        {
            var end = CadUnits.DrawSlope(Db, new List<CadUnits.SlopeData> {
                new CadUnits.SlopeData { SlopeHeight = 2000, SlopeWidth = 3000, PlatformWidth = 1500 },
                new CadUnits.SlopeData { SlopeHeight = 1000, SlopeWidth = 1000, PlatformWidth = 0 } }, P0, true, 800, 3, 0);

            Assert.Equal(new Point3d(6500, -1000, 0), end);
            Assert.Contains(Model.OfType<Line>(), l => l.StartPoint == P0 && l.EndPoint == new Point3d(4000, 0, 0));
            Assert.NotEmpty(Model.OfType<RotatedDimension>());
        }

        [Fact]
        public void SupportBeamsFollowTheProfileSupports()
        {
            var p = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName(), "a.db");
            using (var m = new SQLiteDatabaseManager(p))
            {
                // The profile id is used again below, where prof + 1 names a profile that was
                // never inserted and so has no supports.
                int prof = m.InsertProfile(m.InsertProject("a", p), "P1", "灌注桩", 1, 8.0, 5.0);
                m.InsertConcreteSupportParams(m.InsertSupporting(prof, 1.5, 3.5, "混凝土"), 800, 1000, "C30");
                m.InsertCircularSteelSupportParams(m.InsertSupporting(prof, 5.0, 0.0, "钢管"), 609, 16, 2);
                CadUnits.CreateSupportBeam(Doc, Db, Ed, P0, prof, 5.0, 4.0, m);

                Assert.Equal(new[] { "支撑 1 (混凝土)", "支撑 2 (钢管)" }, Model.OfType<DBText>().Select(t => t.TextString));
                // The elevation attributes carry the second number of each InsertSupporting call
                // (3.5 and 0.0) with two decimals, in insertion order.
                Assert.Equal(new[] { "3.50", "0.00" }, Refs("标高").Select(r => Attrs(r)["标高"]));

                // Erasing everything first means the empty-model check below sees only what the
                // second call draws.
                Model.ToList().ForEach(e => e.Erase());
                CadUnits.CreateSupportBeam(Doc, Db, Ed, P0, prof + 1, 5.0, 4.0, m); // a profile without supports
                Assert.Empty(Model);
            }
        }

        [Fact]
        public void ElevationMarksReuseOneBlock()
        {
            // Both calls place references of the same 标高 block, each with its own attribute text
            // and position.
            CadUnits.CreateElevation(Doc, Db, Ed, P0, "-3.50");
            CadUnits.CreateElevation(Doc, Db, Ed, new Point3d(0, -5000, 0), "-8.50");

            Assert.Equal(new[] { "-3.50", "-8.50" }, Refs("标高").Select(r => Attrs(r)["标高"]));
            Assert.Equal(new Point3d(0, -5000, 0), Refs("标高")[1].Position);
        }

        [Fact]
        public void WellsStopOnCancelledPick()
        {
            // No boundary answer is queued, so the pick is cancelled and the job must return
            // before drawing anything.
            CadUnits.AutoPlaceWells(Doc, Db, Ed, 400, "方形", "JS", "红色", 0.1);
            Assert.Empty(Model);
        }
    }
}
