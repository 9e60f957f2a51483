/*
 * Supports AutoCAD-based xUnit tests: each test-class instance adds its own drawing document, and
 * protected helpers read block references, block definitions, attributes and tables back from that
 * document's database. The collection definition lets test classes join one collection, and xUnit
 * runs the tests of one collection serially.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Xunit;

namespace MyTool.Tests
{
    /// <summary>CAD tests share Application.DocumentManager, so they run one after another.</summary>
    [CollectionDefinition("AutoCAD")]
    public class AutoCadCollection { }

    /// <summary>A fresh active document per test and small readers of what was drawn.</summary>
    public abstract class CadTestBase
    {
        /// <summary>
        /// A field initializer runs once per instance, and xUnit creates a new test-class instance
        /// for every test.
        /// </summary>
        protected readonly Document Doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.Add("test.dwg");
        protected Database Db => Doc.Database;
        protected Autodesk.AutoCAD.EditorInput.Editor Ed => Doc.Editor;
        protected static readonly Point3d P0 = new Point3d(1000, 2000, 0);

        protected IEnumerable<Entity> Model => Db.ModelSpaceEntities;

        protected List<BlockReference> Refs(string block) =>
            Model.OfType<BlockReference>().Where(r => !(r is Table) && r.Name == block).ToList();

        protected bool HasBlock(string name)
        {
            // Each helper opens its own short transaction, opens objects only for read, and
            // disposes the transaction before it returns.
            using (var tr = Db.TransactionManager.StartTransaction())
                return ((BlockTable)tr.GetObject(Db.BlockTableId, OpenMode.ForRead)).Has(name);
        }

        protected Dictionary<string, string> Attrs(BlockReference r)
        {
            var d = new Dictionary<string, string>();
            using (var tr = Db.TransactionManager.StartTransaction())
                foreach (ObjectId id in r.AttributeCollection)
                {
                    var a = (AttributeReference)tr.GetObject(id, OpenMode.ForRead);
                    // Indexer assignment, so a repeated tag keeps the last value read instead of
                    // throwing.
                    d[a.Tag] = a.TextString;
                }
            return d;
        }

        protected List<Entity> BlockContent(string name)
        {
            using (var tr = Db.TransactionManager.StartTransaction())
            {
                var bt = (BlockTable)tr.GetObject(Db.BlockTableId, OpenMode.ForRead);
                var btr = (BlockTableRecord)tr.GetObject(bt[name], OpenMode.ForRead);
                var list = new List<Entity>();
                foreach (ObjectId id in btr) list.Add((Entity)tr.GetObject(id, OpenMode.ForRead));
                return list;
            }
        }

        protected Table OnlyTable() => Assert.Single(Model.OfType<Table>());

        /// <summary>
        /// Reads the cell texts of one row from column 0 through NumColumns - 1, so a 3-column
        /// table gives a list of 3 strings in column order.
        /// </summary>
        protected static List<string> Row(Table t, int row) =>
            Enumerable.Range(0, t.NumColumns).Select(c => t.Cells[row, c].TextString).ToList();

        protected ObjectId[] Ids(IEnumerable<Entity> es) => es.Select(e => e.ObjectId).ToArray();
    }
}
