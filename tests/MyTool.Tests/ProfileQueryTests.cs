/*
 * Tests the SQLiteDatabaseManager queries that the profile editor windows run, each on a new
 * database file with one project and one profile. Set writes a single ProfileInfo column directly,
 * to seed the values an editor would save. Each Get* query is then read either as raw DataTable
 * rows or mapped through ProfileRows.ToList into the editors' row types. Where a test sets no
 * value, the assert shows what the query returns for an untouched profile.
 */
using System.Data.SQLite;
using System.IO;
using System.Linq;
using MyTool.Utils;
using Xunit;

namespace MyTool.Tests
{
    // 剖面编辑窗口（GzzJbzInfo、JbzHxgInfo、LszInfo、RennetixInfo、QuabeTixInfo、GravityDamInfo）读写数据库的查询
    public class ProfileQueryTests
    {
        /// <summary>
        /// Each call gets a new random folder name, so no two tests share a database file. The
        /// caller disposes the returned manager.
        /// </summary>
        private static SQLiteDatabaseManager NewDb(out int profileId, string wallType)
        {
            var path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName(), "p.db");
            var db = new SQLiteDatabaseManager(path);
            int projectId = db.InsertProject("p", path);
            profileId = db.InsertProfile(projectId, "1-1", wallType, 1, 8.5, 3.2);
            return db;
        }

        private static void Set(SQLiteDatabaseManager db, int profileId, string column, object value)
        {
            // The column name is spliced into the SQL text, so it must be a real ProfileInfo
            // column. The value and the id go in as parameters.
            db.ExecuteNonQuery($"UPDATE ProfileInfo SET {column} = @v WHERE ProfileId = @id",
                new SQLiteParameter("@v", value), new SQLiteParameter("@id", profileId));
        }

        [Fact] // GzzJbzInfo 与 GravityDamInfo：桩参数、放坡、土层只取所选剖面
        public void GzzJbzEditorLoadsPileDataSlopesAndSoilOfItsProfile()
        {
            using (var db = NewDb(out int id, "灌注桩"))
            {
                // A second profile under project id 1 with its own slope (9, 9, 9) tests the
                // filter by profile: the Single asserts fail if its row leaks in.
                int other = db.InsertProfile(1, "2-2", "灌注桩", 2, 0, 0);
                Set(db, id, "PileDiameter", 800.0);
                Set(db, id, "JbzKind", "三轴850");
                Set(db, id, "RowofPile", 3);
                db.InsertSlope(id, 1.5, 2.0, 1.0);
                db.InsertSlope(other, 9, 9, 9);
                db.InsertSoilLayer(id, "1", "粘土", 2.5, 18.5, 12, 15);

                var data = ProfileRows.ToList<sub_GzzJbzInfo.GzzJbzData>(db.GetGzzJbzDataByProfile(id)).Single();
                // This test never writes 1000.0 or "Jbz01", so they are what the query returns for
                // those unset fields.
                Assert.Equal((800.0, "三轴850", 3, 1000.0, "Jbz01"), (data.PileDiameter, data.JbzKind, data.RowofPile, data.PileSpacingValue, data.JBBlockName));
                var slope = ProfileRows.ToList<sub_GzzJbzInfo.SlopeInfo>(db.GetSlopeInfoByProfileId(id)).Single();
                Assert.Equal((1.5, 2.0, 1.0), (slope.SlopeHeight, slope.SlopeWidth, slope.PlatformWidth));
                var layer = ProfileRows.ToList<sub_GravityDamInfo.SoilLayer>(db.GetSoilLayersByProfileId(id)).Single();
                // Soil_fai is the last InsertSoilLayer argument, 15, read back as a double.
                Assert.Equal((id, "粘土", 2.5, 15.0), (layer.ProfileId, layer.SoilType, layer.SoilThickness, layer.Soil_fai));
            }
        }

        [Fact] // JbzHxgInfo
        public void SmwQueryReturnsTheMixingPileValuesSaved()
        {
            using (var db = NewDb(out int id, "型钢水泥土搅拌墙"))
            {
                Set(db, id, "JBPileLength", 18000.0);
                Set(db, id, "JBPileSpacing", 1200.0);
                var data = ProfileRows.ToList<sub_GzzJbzInfo.GzzJbzData>(db.GetSmwDataByProfile(id)).Single();
                // Only the length and spacing are set. "双轴700" is what the query returns for the
                // unset JbzKind.
                Assert.Equal((18000.0, 1200.0, "双轴700"), (data.JBPileLength, data.JBPileSpacing, data.JbzKind));
            }
        }

        [Fact] // LszInfo；各编辑窗口确定时保存的基坑深度与地面标高
        public void LszQueryReturnsSheetPileValuesAndSavedElevations()
        {
            using (var db = NewDb(out int id, "钢板桩"))
            {
                Set(db, id, "PileHeight", 170.0);
                Set(db, id, "PileType", "600×210");
                Set(db, id, "DrawPileGroup", 1);
                // Expected to return 1 for the single profile row it updates, storing depth 6.0
                // and ground elevation 4.25.
                Assert.Equal(1, db.UpdateProfileElevationInfo(id, 6.0, 4.25));
                var row = db.GetLszDataByProfile(id).Rows[0];
                // DrawPileGroup is cast to long because the SQLite ADO.NET provider returns
                // integer columns as Int64.
                Assert.Equal((170.0, "600×210", 1L, 6.0, 4.25),
                    ((double)row["PileHeight"], (string)row["PileType"], (long)row["DrawPileGroup"], (double)row["FoundationDepth"], (double)row["GroundElevation"]));
            }
        }

        [Fact] // RennetixInfo 确定时写回，再次打开时读出
        public void RennetixParamsRoundTrip()
        {
            using (var db = NewDb(out int id, "HUW工法"))
            {
                // The eleven values after the id come back, in the same order, from the columns
                // read below, with the length, spacing and U-pile length as doubles.
                Assert.Equal(1, db.UpdateRennetixParams(id, 2.5, 15000, "700*300*13*24", "1268型", "865型", 1600, 12000, "H07", "B", "U07", "U08"));
                var row = db.GetRennetixDataByProfile(id).Rows[0];
                Assert.Equal((2.5, 15000.0, "700*300*13*24", "1268型", "865型", 1600.0, 12000.0, "H07", "B", "U07", "U08"),
                    ((double)row["PileTopElevation"], (double)row["PileLength"], (string)row["HTypeText"], (string)row["UType1Text"],
                     (string)row["UType2Text"], (double)row["PileSpacing"], (double)row["UTypePileLength"], (string)row["HBlockName"],
                     (string)row["BlockCenterText"], (string)row["U1BlockName"], (string)row["U2BlockName"]));
            }
        }

        [Fact] // QuabeTixInfo
        public void ProfileInfoQueryReturnsThePipePileValuesSaved()
        {
            using (var db = NewDb(out int id, "PLC/P-C工法"))
            {
                Set(db, id, "PileDiameter", 915.0);
                Set(db, id, "PileSpacing", 1400.0);
                var row = db.GetProfileInfo(id).Rows[0];
                // The test sets neither PileType "拉森IV型" nor BlockName "Gzz01"; they are what the
                // query returns for this profile.
                Assert.Equal((915.0, 1400.0, "拉森IV型", "Gzz01"), ((double)row["PileDiameter"], (double)row["PileSpacing"], (string)row["PileType"], (string)row["BlockName"]));
            }
        }
    }
}
