/*
 * Tests the CadUnits block builders for each pile kind in plan and section, plus the existing-name
 * check and the insert-point prompt. Each builder defines a named block, places one reference at
 * the given point and fills its attributes. The tests read these back with Placed, BlockContent
 * and Model. A pile's bottom level is its top level minus its length in metres, so the plan and
 * section calls of one kind must agree even where one takes metres and the other millimetres.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using MyTool.CADMainView;
using Xunit;

namespace MyTool.Tests
{
    /// <summary>Each Create*PileBlock kind, called with the values the palette's handlers pass: the block is
    /// defined, one reference is placed, and it carries the attributes the summaries read.</summary>
    [Collection("AutoCAD")]
    public class PileBlockTests : CadTestBase
    {
        /// <summary>
        /// Asserts there is exactly one reference of the block and returns its attribute tags
        /// mapped to their texts.
        /// </summary>
        private Dictionary<string, string> Placed(string name) => Attrs(Assert.Single(Refs(name)));

        [Fact]
        public void ZkzPlanAndSection()
        {
            // The plan builder takes the length in metres (18.0) and the section builder takes
            // millimetres (18000). Both give -1.5 - 18 = -19.50 as the bottom level.
            CadUnits.CreateZKZPileBlock(Doc, Db, Ed, P0, "GzzP01", 800, "A", -1.5, 18.0, 1200);
            CadUnits.CreateZKZSecPileBlock(Ed, Db, "GzzS01", P0, "A", -1.5, 18000, 800);

            // The 800 diameter becomes a circle of radius 400 in the plan block.
            Assert.Equal(400, BlockContent("GzzP01").OfType<Circle>().Single().Radius);
            Assert.Equal(new Dictionary<string, string> { ["桩顶标高"] = "-1.50", ["桩底标高"] = "-19.50", ["桩间距(mm)"] = "1200" }, Placed("GzzP01"));
            Assert.Equal(new Dictionary<string, string> { ["桩顶标高"] = "-1.50", ["桩底标高"] = "-19.50" }, Placed("GzzS01"));
            Assert.Equal(P0, Refs("GzzS01")[0].Position);
            Assert.Single(BlockContent("GzzS01").OfType<Hatch>());
            Assert.Empty(Model.OfType<Hatch>()); // the drawn outline, hatch and label moved into the block
            Assert.Empty(Model.OfType<DBText>());
        }

        [Fact]
        public void JbzPlanDrawsTheArcsOfItsType()
        {
            CadUnits.CreateJBZPileBlock(Doc, Db, Ed, P0, "JbzP01", "1", "2700", -1.5, 12000, 500, 3.0);

            var arcs = BlockContent("JbzP01").OfType<Arc>().ToList();
            Assert.Equal(2, arcs.Count);
            Assert.All(arcs, a => Assert.Equal(350, a.Radius, 6)); // 双轴 Φ700
            var a1 = Placed("JbzP01");
            // -1.5 minus 12000 mm read as 12 m gives -13.50, and the last argument, 3.0, comes
            // back as 3.00.
            Assert.Equal("-13.50", a1["桩底标高"]);
            Assert.Equal("500", a1["桩间距(mm)"]);
            Assert.Equal("3.00", a1["弱加固深度"]);
        }

        [Fact]
        public void LsPlanAndSection()
        {
            // The sheet type text is stored unchanged in 钢板桩类型 and the 400 in 桩间距. The section's
            // bottom level is -1.0 - 12 = -13.00.
            CadUnits.CreateLsPileBlock(Doc, Db, Ed, P0, "LszP01", "L", "400×170", -1.0, 12000, 400);
            CadUnits.CreateLSZSecPileBlock(Doc, Ed, Db, "LszS01", P0, "L", -1.0, 12000, 170);

            Assert.Equal("400×170", Placed("LszP01")["钢板桩类型"]);
            Assert.Equal("400", Placed("LszP01")["桩间距"]);
            Assert.Equal("-13.00", Placed("LszS01")["桩底标高"]);
        }

        [Fact]
        public void PcPlanAndSection()
        {
            // Both calls use a length of 15000 from a top of -1.0, so both report -16.00. The
            // plan's 钢管直径 attribute takes the 800 argument.
            CadUnits.CreatePCPileBlock(Doc, Db, Ed, P0, "PC01", "P", "750", -1.0, 15000, 1200, 800);
            CadUnits.CreatePCPSecPileBlock(Doc, Ed, Db, "PCS01", P0, "P", -1.0, 15000, 800, 170, 12000);

            var a = Placed("PC01");
            Assert.Equal("-16.00", a["桩底标高"]);
            Assert.Equal("800", a["钢管直径"]);
            // Φ800 is drawn in the 820 branch: both joints touch the 400 circle
            var joints = BlockContent("PC01").OfType<Polyline>().Where(p => p.Layer == "小企口").ToList();
            Assert.Equal(2, joints.Count);
            Assert.All(joints, j => Assert.Equal(400, Enumerable.Range(0, j.NumberOfVertices).Min(i => System.Math.Abs(j.GetPoint2dAt(i).X)), 3));
            Assert.Equal("-16.00", Placed("PCS01")["桩底标高"]);
        }

        [Fact]
        public void RennetixPlanCopyAndSection()
        {
            CadUnits.CreateRENNETIXPileBlock(Doc, Db, Ed, P0, "RennetixP01", "R", "700", -1.0, 15000, 1200, 12000, "H700*300", "", double.NaN);
            // The copy sits one spacing (1200) to the right and reuses the RennetixP01 definition,
            // so that block has two references. The plan builder above is given an empty U-type
            // text and NaN as its last argument.
            CadUnits.CopyRENNETIXPileBlock(Doc, Db, Ed, P0 + new Autodesk.AutoCAD.Geometry.Vector3d(1200, 0, 0), "RennetixP01", "R", "700", -1.0, 15000, 1200, 12000);
            CadUnits.CreatRENNETIXSecPileBlock(Doc, Db, Ed, "RennetixS01", "H700*300", 15000, -1.0, P0, "U1268", "U1268", 12000);

            Assert.Equal(2, Refs("RennetixP01").Count);
            Assert.Equal("H700*300", Attrs(Refs("RennetixP01")[0])["H型钢类型"]);
            Assert.Equal("-16.00", Placed("RennetixS01")["桩底标高"]);
        }

        [Fact]
        public void RennetixU1268And865LinesLieOnThePileLayer()
        {
            // Here the H type is empty and the U types are 1268 and 865. Each block must hold at
            // least one Line or Arc, and every one of them must lie on the HUW桩 layer.
            CadUnits.CreateRENNETIXPileBlock(Doc, Db, Ed, P0, "RennetixP01", "R", "1268", -1.0, 15000, 1200, 12000, "", "U1268", double.NaN);
            CadUnits.CreateRENNETIXPileBlock(Doc, Db, Ed, P0, "RennetixP02", "R", "865", -1.0, 15000, 1200, 12000, "", "U865", double.NaN);

            foreach (string name in new[] { "RennetixP01", "RennetixP02" })
            {
                var lines = BlockContent(name).Where(e => e is Line || e is Arc).ToList();
                Assert.NotEmpty(lines);
                Assert.All(lines, e => Assert.Equal("HUW桩", e.Layer));
            }
        }

        [Fact]
        public void ExistingBlockNameDrawsNothingMore()
        {
            // The name check reports only blocks already defined. The calls below reuse GzzP01
            // with other values.
            CadUnits.CreateZKZPileBlock(Doc, Db, Ed, P0, "GzzP01", 800, "A", -1.5, 18.0, 1200);
            Assert.True(CadUnits.IsBlockNameExists(Ed, Db, "GzzP01"));
            Assert.False(CadUnits.IsBlockNameExists(Ed, Db, "GzzP02"));

            CadUnits.CreateZKZPileBlock(Doc, Db, Ed, P0, "GzzP01", 1000, "B", -2, 20.0, 1500);
            CadUnits.CreatRENNETIXSecPileBlock(Doc, Db, Ed, "GzzP01", "H700*300", 15000, -1.0, P0);
            // The attributes still show the first call's -19.50, so neither the second plan call
            // nor the section builder redrew or changed the block.
            Assert.Equal("-19.50", Placed("GzzP01")["桩底标高"]);
        }

        [Fact]
        public void CancelledPointPromptGivesTheOrigin()
        {
            // With no point queued the prompt is cancelled and GetInsertPoint returns
            // Point3d.Origin. Once P0 is queued, it returns P0.
            Assert.Equal(Autodesk.AutoCAD.Geometry.Point3d.Origin, CadUnits.GetInsertPoint(Ed, "请点击要插入块的位置"));
            Ed.Answer(P0);
            Assert.Equal(P0, CadUnits.GetInsertPoint(Ed, "请点击要插入块的位置"));
        }
    }
}
