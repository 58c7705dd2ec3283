using System.Data.SQLite;
using misaria;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Welterel.Tests
{
    // model.cs over a database made from the shipped db.sql, as MainWindow makes it on start.
    public class ModelTests : IDisposable
    {
        private readonly string db = Path.Combine(Path.GetTempPath(), "welterel_" + Guid.NewGuid().ToString("N") + ".db");

        public ModelTests()
        {
            model.path = db;
            File.Create(db).Close();
            model.ExecuteQuery(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "db.sql")));
        }

        public void Dispose()
        {
            model.path = "";
        }

        [Fact]
        public void A_share_password_is_found_updated_and_gone_with_its_share()
        {
            model.add_share("7", @"C:\share\a.mp4", "");
            Assert.Equal("", model.find_share_password(@"C:\share\a.mp4"));

            model.update_share_password(@"C:\share\a.mp4", "1234");
            Assert.Equal("1234", model.find_share_password(@"C:\share\a.mp4"));
            Assert.Equal("", model.find_share_password(@"C:\share\b.mp4"));

            model.remove_share(@"C:\share\a.mp4");
            Assert.Equal("", model.find_share_password(@"C:\share\a.mp4"));
        }

        [Fact]
        public void The_saved_user_is_added_then_updated()
        {
            Assert.Empty(model.find_user());

            model.add_user("alice", "pw");
            Assert.Equal("alice", model.find_user()["username"]);
            Assert.Equal("pw", model.find_user()["password"]);

            model.update_user_password("alice", "");
            Assert.Equal("", model.find_user()["password"]);
        }

        [Fact]
        public void A_token_is_added_found_and_its_check_time_updated()
        {
            Assert.Equal("-1", model.find_token("t1"));

            model.add_token("t1", "1700000000");
            Assert.Equal("1700000000", model.find_token("t1"));

            model.update_token("t1", "1700000100");
            using (SQLiteConnection conn = new SQLiteConnection("data source=" + db))
            {
                conn.Open();
                SQLiteCommand command = new SQLiteCommand("select check_time from db_check where token='t1'", conn);
                Assert.Equal("1700000100", command.ExecuteScalar());
            }
        }

        [Fact]
        public void Nothing_comes_back_when_the_database_is_missing()
        {
            model.path = Path.Combine(Path.GetTempPath(), "welterel_missing.db");
            model.add_share("1", "x", "p");
            Assert.Equal("", model.find_share_password("x"));
            Assert.Null(model.find_user());
            Assert.Equal("", model.find_token("t"));
            Assert.False(File.Exists(model.path));
        }
    }
}
