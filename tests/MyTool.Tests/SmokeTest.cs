using System.IO;
using Xunit;
namespace MyTool.Tests
{
    public class SmokeTest
    {
        [Fact]
        public void Opens()
        {
            var p = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName(), "a.db");
            using (var db = new SQLiteDatabaseManager(p))
                Assert.True(db.InsertProject("a", p) > 0);
        }
    }
}
