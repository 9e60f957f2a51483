/*
 * Exercises SQLiteDatabaseManager against a real SQLite file for each test. Projects, profiles
 * with their soil layers, supportings and concrete parameters, and components with their
 * parameters are inserted, read back, deleted and renumbered. Several tests dispose the manager
 * and open a new one on the same path, so their assertions cover what survives closing and
 * reopening. One test uses raw SQL to rewrite two tables to an older column layout before
 * reopening, to check that opening keeps the old rows. The index tests fix the numbering rules: a
 * deletion is followed by an explicit renumbering call, and the max and next-index queries look
 * only at the given project.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using Xunit;

namespace MyTool.Tests
{
    /// <summary>
    /// xUnit creates a new instance for each test, so the dbPath initializer picks a different
    /// random folder for each test and no test sees another test's rows.
    /// </summary>
    public class DatabaseJobTests
    {
        // 每个测试一个新的临时目录（尚不存在）中的新 .db 文件
        private readonly string dbPath = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName(), "新建工程.db");

        /// <summary>
        /// Convert.ToInt32 accepts whatever numeric type the column holds, for example Int64, so
        /// the results compare against int ids. The list keeps the DataTable's row order, so
        /// comparing lists also checks the order the query returns.
        /// </summary>
        private static List<int> Column(DataTable table, string name) =>
            table.Rows.Cast<DataRow>().Select(r => Convert.ToInt32(r[name])).ToList();

        [Fact]
        public void NewProject_CreatesFileTablesAndProject()
        {
            using (var db = new SQLiteDatabaseManager(dbPath))
            {
                int projectId = db.InsertProject("新建工程", dbPath, "创建时间");

                // The database file's folder did not exist before the manager was created, so this
                // check expects the manager to create both the folder and the file.
                Assert.True(File.Exists(dbPath));
                // Comparing against a one-element list checks two things: the returned id is the
                // project's key, and the new file holds no other project.
                Assert.Equal(new List<int> { projectId }, Column(db.GetAllProjects(), "ProjectId"));
                Assert.Empty(db.GetProfilesByProject(projectId).Rows);
                Assert.Empty(db.GetMilevelComponents(projectId).Rows);
            }
        }

        [Fact]
        public void OpenProject_FindsProjectProfilesAndComponentsAgain()
        {
            // The ids are declared outside the first using block so that the second block, with a
            // new manager on the same file, can check that they survive closing and reopening.
            int projectId, profileId, componentId;
            using (var db = new SQLiteDatabaseManager(dbPath))
            {
                projectId = db.InsertProject("新建工程", dbPath);
                // The fifth argument is read back as FoundationDepth below, with 6.5 in both
                // places.
                profileId = db.InsertProfile(projectId, "1-1剖面", "钻孔灌注桩", 1, 6.5, 3.2);
                componentId = db.InsertMilevelComponent(projectId, "K0+100", "理正", 1, "2024-01-01 08:00:00");
            }

            using (var db = new SQLiteDatabaseManager(dbPath))
            {
                // Rows[0] is enough here because the file holds only the one project inserted
                // above.
                DataRow project = db.GetAllProjects().Rows[0];
                Assert.Equal(projectId, Convert.ToInt32(project["ProjectId"]));
                Assert.Equal("新建工程", project["ProjectName"]);
                DataRow profile = db.GetProfilesByProject(projectId).Rows.Cast<DataRow>().Single();
                Assert.Equal(profileId, Convert.ToInt32(profile["ProfileId"]));
                Assert.Equal(6.5, Convert.ToDouble(profile["FoundationDepth"]));
                Assert.Equal(new List<int> { componentId }, Column(db.GetMilevelComponents(projectId), "ComponentId"));
            }
        }

        [Fact]
        public void DeleteProfiles_RemovesThemWithTheirRowsAndReindexesTheRest()
        {
            using (var db = new SQLiteDatabaseManager(dbPath))
            {
                int projectId = db.InsertProject("新建工程", dbPath);
                // The profiles P1..P4 get ProfileIndex 1..4. Only ids[1] (P2) gets a soil layer
                // and a supporting with concrete parameters, so the test can check that deleting
                // it takes those rows along.
                var ids = Enumerable.Range(1, 4).Select(i => db.InsertProfile(projectId, "P" + i, "钻孔灌注桩", i, 5, 3)).ToList();
                db.InsertSoilLayer(ids[1], "1", "粉质黏土", 2.5, 19, 20, 15);
                int supportingId = db.InsertSupporting(ids[1], 1.5, 1.5);
                db.InsertConcreteSupportParams(supportingId, 0.8, 0.8, "C30");

                db.DeleteProfiles(new List<int> { ids[1] });
                var remaining = new List<int> { ids[0], ids[2], ids[3] };
                // The surviving ids are passed in the wanted order. The expected indices 1, 2, 3
                // mean that each id's list position, counted from 1, becomes its ProfileIndex, so
                // P3 and P4 move from 3 and 4 down to 2 and 3.
                db.UpdateProfileIndices(projectId, remaining);

                DataTable profiles = db.GetProfilesByProject(projectId);
                Assert.Equal(remaining, Column(profiles, "ProfileId"));
                Assert.Equal(new List<int> { 1, 2, 3 }, Column(profiles, "ProfileIndex"));
                Assert.Empty(db.GetSoilLayersByProfile(ids[1]).Rows);
                // The concrete parameters hang off the supporting, not off the profile, so this
                // check shows that the deletion reaches two levels down.
                Assert.Empty(db.GetConcreteSupportParams(supportingId).Rows);
            }
        }

        [Fact]
        public void OpenOldProject_RebuildsSoilAndSlopeTablesWithTheirValues()
        {
            int profileId;
            using (var db = new SQLiteDatabaseManager(dbPath))
            {
                profileId = db.InsertProfile(db.InsertProject("新建工程", dbPath), "1-1剖面", "钻孔灌注桩", 1);
                // One parameter set serves both inserts. @Value puts 2.5 in every numeric column,
                // so any column read back later can be compared with that one number.
                var p = new[] { new SQLiteParameter("@ProfileId", profileId), new SQLiteParameter("@Value", 2.5), new SQLiteParameter("@Time", "2024-01-01 08:00:00") };
                // 旧版表：土层缺 Soil_fai，放坡缺 PlatformWidth
                db.ExecuteNonQuery("DROP TABLE SoilLayer");
                db.ExecuteNonQuery("CREATE TABLE SoilLayer (LayerId INTEGER PRIMARY KEY AUTOINCREMENT, ProfileId INTEGER NOT NULL, LayerNo TEXT NOT NULL, SoilType TEXT, SoilThickness REAL, SoilDensity REAL, Soil_C REAL, CreatedTime TEXT NOT NULL)");
                db.ExecuteNonQuery("INSERT INTO SoilLayer (ProfileId, LayerNo, SoilType, SoilThickness, SoilDensity, Soil_C, CreatedTime) VALUES (@ProfileId, '1', '粉质黏土', @Value, @Value, @Value, @Time)", p);
                db.ExecuteNonQuery("DROP TABLE SlopeInfo");
                db.ExecuteNonQuery("CREATE TABLE SlopeInfo (SlopeId INTEGER PRIMARY KEY AUTOINCREMENT, ProfileId INTEGER NOT NULL, SlopeHeight REAL, SlopeWidth REAL, CreatedTime TEXT NOT NULL)");
                db.ExecuteNonQuery("INSERT INTO SlopeInfo (ProfileId, SlopeHeight, SlopeWidth, CreatedTime) VALUES (@ProfileId, @Value, @Value, @Time)", p);
            }

            // The second manager opens a file whose SoilLayer and SlopeInfo lack the newer
            // columns. The checks expect the existing rows to keep their values (Soil_C and
            // SlopeWidth are still 2.5) and the added Soil_fai column to be empty, as DBNull.
            using (var db = new SQLiteDatabaseManager(dbPath))
            {
                DataRow layer = Assert.Single(db.GetSoilLayersByProfile(profileId).Rows.Cast<DataRow>());
                Assert.Equal(2.5, Convert.ToDouble(layer["Soil_C"]));
                Assert.Equal(DBNull.Value, layer["Soil_fai"]);
                DataRow slope = Assert.Single(db.GetSlopeInfoByProfileId(profileId).Rows.Cast<DataRow>());
                Assert.Equal(2.5, Convert.ToDouble(slope["SlopeWidth"]));
            }
        }

        [Fact]
        public void BatchElevationUpdate_LeavesTheProjectOpenForDeleting()
        {
            using (var db = new SQLiteDatabaseManager(dbPath))
            {
                int projectId = db.InsertProject("新建工程", dbPath);
                int a = db.InsertProfile(projectId, "P1", "钻孔灌注桩", 1, 5, 3), b = db.InsertProfile(projectId, "P2", "钻孔灌注桩", 2, 5, 3);

                // Only profile a is in the dictionary, and the expected return of 1 is the number
                // of profiles updated. The test reads the tuple's first value, 6.5, back as
                // FoundationDepth below.
                Assert.Equal(1, db.UpdateProfileElevationInfoBatch(new Dictionary<int, (double, double)> { { a, (6.5, 3.2) } }));
                // Deleting b straight after the batch call checks that the batch leaves the
                // database open to further writes. The single remaining row then proves both the
                // delete and the update.
                db.DeleteProfile(b);

                DataRow profile = db.GetProfilesByProject(projectId).Rows.Cast<DataRow>().Single();
                Assert.Equal(6.5, Convert.ToDouble(profile["FoundationDepth"]));
            }
        }

        [Fact]
        public void DeleteMilevelComponents_RemovesThemWithParamsAndReindexesTheRest()
        {
            using (var db = new SQLiteDatabaseManager(dbPath))
            {
                int projectId = db.InsertProject("新建工程", dbPath);
                // Each index comes from GetNextMilevelComponentIndex just before its insert, so
                // the three components get 1, 2 and 3 in turn. An empty project starts at 1.
                var ids = Enumerable.Range(1, 3).Select(i => db.InsertMilevelComponent(projectId, "C" + i, "理正",
                    db.GetNextMilevelComponentIndex(projectId), "2024-01-01 08:00:00")).ToList();
                // Only the middle component gets a parameter, so the empty result for ids[1] below
                // shows that its parameters were deleted with it.
                db.SaveMilevelComponentParams(ids[1], new Dictionary<string, string> { { "开挖深度", "6.5" } });

                db.DeleteMilevelComponents(new List<int> { ids[1] });
                // As with profiles, the list position becomes the new index, so C3 moves from 3 to
                // 2.
                db.UpdateMilevelComponentIndices(projectId, new List<int> { ids[0], ids[2] });

                DataTable components = db.GetMilevelComponents(projectId);
                Assert.Equal(new List<int> { ids[0], ids[2] }, Column(components, "ComponentId"));
                Assert.Equal(new List<int> { 1, 2 }, Column(components, "ComponentIndex"));
                Assert.Empty(db.GetMilevelComponentParams(ids[1]));
            }
        }

        [Fact]
        public void ProfileName_IsUniquePerProject()
        {
            using (var db = new SQLiteDatabaseManager(dbPath))
            {
                // Two projects let the test show that uniqueness is scoped to a project: a name
                // already used in a is still free in b.
                int a = db.InsertProject("A", dbPath), b = db.InsertProject("B", dbPath);
                Assert.True(db.IsProfileNameUnique(a, "1-1剖面"));
                db.InsertProfile(a, "1-1剖面", "钻孔灌注桩", 1);
                Assert.False(db.IsProfileNameUnique(a, "1-1剖面"));
                Assert.True(db.IsProfileNameUnique(b, "1-1剖面"));
            }
        }

        [Fact]
        public void NextProfileIndex_FollowsTheProjectsHighest()
        {
            using (var db = new SQLiteDatabaseManager(dbPath))
            {
                int a = db.InsertProject("A", dbPath), b = db.InsertProject("B", dbPath);
                // An empty project reports 0 as its highest profile index. The component
                // counterpart below reports the next index instead and starts at 1.
                Assert.Equal(0, db.GetMaxProfileIndex(a));
                db.InsertProfile(a, "P1", "钻孔灌注桩", 1);
                // Indices 1 and 3 leave a gap, so the expected 3 shows that the highest index is
                // returned, not a count. The 9 belonging to project b does not count.
                db.InsertProfile(a, "P3", "钻孔灌注桩", 3);
                db.InsertProfile(b, "P9", "钻孔灌注桩", 9);
                Assert.Equal(3, db.GetMaxProfileIndex(a));
            }
        }

        [Fact]
        public void NextMilevelComponentIndex_FollowsTheProjectsHighest()
        {
            using (var db = new SQLiteDatabaseManager(dbPath))
            {
                int a = db.InsertProject("A", dbPath), b = db.InsertProject("B", dbPath);
                Assert.Equal(1, db.GetNextMilevelComponentIndex(a));
                // The creation time is passed as an empty string because this test needs only the
                // indices.
                db.InsertMilevelComponent(a, "C1", "理正", 1, "");
                db.InsertMilevelComponent(a, "C5", "理正", 5, "");
                db.InsertMilevelComponent(b, "C9", "理正", 9, "");
                // The next index is the project's highest plus one: C1 and C5 give 5 + 1 = 6, and
                // the 9 in project b is ignored.
                Assert.Equal(6, db.GetNextMilevelComponentIndex(a));
            }
        }
    }
}
