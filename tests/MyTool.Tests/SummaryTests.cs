/*
 * Tests that each summary command turns selected pile block references into a table at a picked
 * point. Each test creates blocks with a CadUnits create call, runs the command through Summarize,
 * and checks the rows against values derived from the create arguments. The last test checks three
 * early exits that leave no table behind.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using MyTool.CADMainView;
using Xunit;

namespace MyTool.Tests
{
    /// <summary>The six summary buttons: select placed blocks, give columns, row height and width, pick a point;
    /// the table gets a header row and one row per kind of block.</summary>
    [Collection("AutoCAD")]
    public class SummaryTests : CadTestBase
    {
        /// <summary>
        /// Summarize asserts that the table sits exactly here, so the picked point must reach
        /// Table.Position unchanged.
        /// </summary>
        private static readonly Point3d TablePoint = new Point3d(0, -10000, 0);

        /// <summary>
        /// Selects every reference of each named block, runs one summary command and returns the
        /// table it drew. Blocks are passed by name, so one call can summarise several kinds.
        /// </summary>
        private Table Summarize(System.Action<Autodesk.AutoCAD.ApplicationServices.Document, Database, Editor> summary, int columns, params string[] blocks)
        {
            Ed.Answer(Ids(blocks.SelectMany(Refs)).ToList(), columns, 500.0, 1500.0, TablePoint);
            summary(Doc, Db, Ed);
            var t = OnlyTable();
            Assert.Equal(TablePoint, t.Position);
            return t;
        }

        [Fact]
        public void BoredPiles()
        {
            CadUnits.CreateZKZPileBlock(Doc, Db, Ed, P0, "GzzP01", 800, "A", -1.5, 18.0, 1200);
            CadUnits.CreateZKZPileBlock(Doc, Db, Ed, P0, "GzzP02", 1000, "B", -2.0, 20.0, 1500);
            // Row 0 is the header, so two kinds give NumRows 3, and the data rows are 1 and 2.
            var t = Summarize(CadUnits.SummarizeBoredPileBlocks, 7, "GzzP01", "GzzP02");

            Assert.Equal(3, t.NumRows);
            // The bottom level is top minus length: -1.5 - 18.0 gives -19.50. The 800 and 1200
            // from the create call appear in the pile text after the %%c diameter sign.
            Assert.Equal(new[] { "GzzP01", "", "%%c800@1200钻孔灌注桩", "-1.50", "-19.50", "18.00", "1" }, Row(t, 1));
            Assert.Equal("%%c1000@1500钻孔灌注桩", Row(t, 2)[2]);
            Assert.False(t.Cells[1, 1].BlockTableRecordId.IsNull); // legend cell shows the pile block
        }

        [Fact]
        public void MixingPiles()
        {
            CadUnits.CreateJBZPileBlock(Doc, Db, Ed, P0, "JbzP01", "1", "2700", -1.5, 12000, 500, 3.0);
            var t = Summarize(CadUnits.SummarizeMixingPileBlocks, 7, "JbzP01");

            // Only column 0 and columns 2 to 4 are compared. The length of 12000 shows up as a
            // bottom of -1.50 - 12 = -13.50.
            Assert.Equal(new[] { "JbzP01", "%%c700@500双轴搅拌桩", "-1.50", "-13.50" }, Row(t, 1).Where((c, i) => i == 0 || (i >= 2 && i <= 4)));
        }

        [Fact]
        public void LarsenPiles()
        {
            CadUnits.CreateLsPileBlock(Doc, Db, Ed, P0, "LszP01", "L", "400×170", -1.0, 12000, 400);
            var t = Summarize(CadUnits.SummarizeLsPileBlocks, 8, "LszP01");

            // A length of 12000 gives 12.00, and the bottom is -1.00 - 12.00 = -13.00.
            Assert.Equal(new[] { "LszP01", "", "400×170", "-1.00", "-13.00", "12.00", "400", "1" }, Row(t, 1));
        }

        [Fact]
        public void PcPiles()
        {
            // named as the PC plan button names its blocks
            CadUnits.CreatePCPileBlock(Doc, Db, Ed, P0, "QuabeTixP01", "P", "750", -1.0, 15000, 1200, 800);
            var t = Summarize(CadUnits.SummarizePCPileBlocks, 8, "QuabeTixP01");

            // -1.00 - 15.00 gives -16.00, and the 1200 argument and a count of one reference
            // follow.
            Assert.Equal(new[] { "-1.00", "-16.00", "15.00", "1200", "1" }, Row(t, 1).Skip(3));
        }

        [Fact]
        public void RennetixPiles()
        {
            CadUnits.CreateRENNETIXPileBlock(Doc, Db, Ed, P0, "RennetixP01", "R", "700", -1.0, 15000, 1200, 12000, "H700*300", "", double.NaN);
            var t = Summarize(CadUnits.SummarizeRENNETIXBlocks, 8, "RennetixP01");

            Assert.Equal(new[] { "H700*300", "-1.00", "-16.00", "15.00", "1200", "1" }, Row(t, 1).Skip(2));
        }

        [Fact]
        public void EmptySelectionTooFewColumnsOrCancelDrawNoTable()
        {
            CadUnits.CreateZKZPileBlock(Doc, Db, Ed, P0, "GzzP01", 800, "A", -1.5, 18.0, 1200);
            var pile = Ids(Refs("GzzP01")).ToList();

            Ed.Answer(new List<ObjectId>());                  // nothing selected
            CadUnits.SummarizeBoredPileBlocks(Doc, Db, Ed);
            Ed.Answer(pile, 6);                                // fewer than 7 columns
            CadUnits.SummarizeBoredPileBlocks(Doc, Db, Ed);
            Ed.Answer(pile, 7, 500.0, 1500.0);                 // insertion point cancelled
            CadUnits.SummarizeBoredPileBlocks(Doc, Db, Ed);

            // None of the three runs got far enough to leave a Table in Model.
            Assert.Empty(Model.OfType<Table>());
            Assert.Empty(Ed.Answers);
        }
    }
}
