/*
 * Runs DBEngine against real database files in a fresh temporary folder, which the constructor
 * creates and Dispose deletes with its contents. Connect sets the path, name and password, then
 * connects. Fill creates an items table of three rows, where pear has a NULL quantity. The tests
 * cover field lookup, moving through records, .sdf and .sqlite names, a CONNECTION.CONFIG file in
 * the folder, and failures.
 */
using System;
using System.IO;
using DBEngineInternal;
using Xunit;

namespace Tests
{
    public class DBEngineTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own folder.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

        public DBEngineTests()
        {
            Directory.CreateDirectory(folder);
        }

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        private DBEngine Connect(string name, string password = "")
        {
            DBEngine engine = new DBEngine();
            engine.DatabasePath = folder;
            engine.DatabaseName = name;
            engine.DatabasePassword = password;
            engine.Connect();
            return engine;
        }

        private static void Fill(DBEngine engine)
        {
            // OpenQuery also runs statements that return no rows, and a non-null table marks
            // success.
            Assert.NotNull(engine.OpenQuery("CREATE TABLE items (id INTEGER PRIMARY KEY, name TEXT, qty INT)"));
            Assert.NotNull(engine.OpenQuery("INSERT INTO items (name, qty) VALUES ('apple', 5), ('pear', NULL), ('plum', 7)"));
        }

        [Fact]
        public void SqliteQueryReadsFieldsAtTheCurrentRow()
        {
            // The upper-case extension still connects.
            DBEngine engine = Connect("shop.SQLite");
            Assert.True(engine.Connected);
            Fill(engine);

            DBTable table = engine.OpenQuery("SELECT id, name, qty FROM items ORDER BY id");
            Assert.Equal(3, table.RecordCount());
            Assert.Equal(3, table.Fields.FieldCount);
            Assert.Equal("name", table.Fields[1].ColumnName);
            // Lookup by name ignores case and returns the same field object as lookup by index.
            Assert.Same(table.Fields[1], table.Fields["NAME"]);
            Assert.Null(table.Fields["missing"]);
            // DBFieldExists gives the zero-based index, here 2 for qty, or -1 when the name is
            // absent.
            Assert.Equal(2, table.Fields.DBFieldExists("Qty"));
            Assert.Equal(-1, table.Fields.DBFieldExists("missing"));
            Assert.True(table.Fields["id"].IsKey);
            Assert.True(table.Fields["id"].IsUnique);

            // The table starts on the first row, so two Next calls reach the third, where id comes
            // back as a long.
            table.Next();
            table.Next();
            Assert.Equal(3L, table.Fields["id"].Value);
            Assert.Equal("plum", table.Fields["name"].AsString);
            Assert.Equal(7, table.Fields["qty"].AsInteger);
            table.Close();
            // A second Close must not throw.
            table.Close();

            engine.Disconnect();
            Assert.False(engine.Connected);
        }

        [Fact]
        public void WalkStopsAtEofAndBofAndKeepsThePositionOnABadGoto()
        {
            DBEngine engine = Connect("walk.sqlite");
            Fill(engine);
            DBTable table = engine.OpenQuery("SELECT name FROM items ORDER BY id");
            DBField name = table.Fields[0];

            Assert.Equal(0, table.RecNo());
            // Four Next calls over three rows end at EOF with RecNo 3, one past the last. The
            // field still reads the last row, plum.
            for (int i = 0; i < 4; i++)
                table.Next();
            Assert.True(table.EOF());
            Assert.Equal(3, table.RecNo());
            Assert.Equal("plum", name.Value);

            // Five Prior calls end at BOF with RecNo -1, and the field reads the first row, apple.
            for (int i = 0; i < 5; i++)
                table.Prior();
            Assert.True(table.BOF());
            Assert.Equal(-1, table.RecNo());
            Assert.Equal("apple", name.Value);

            table.Last();
            Assert.Equal(2, table.RecNo());
            // Only 0 to 2 are valid here. A failed GotoAbsolute leaves the position at 2.
            Assert.False(table.GotoAbsolute(3));
            Assert.False(table.GotoAbsolute(-1));
            Assert.Equal(2, table.RecNo());
            Assert.True(table.GotoAbsolute(1));
            Assert.Equal("pear", name.AsString);

            DBTable empty = engine.OpenQuery("SELECT name FROM items WHERE id > 10");
            // An empty result is at EOF but not at BOF.
            Assert.True(empty.EOF());
            Assert.False(empty.BOF());
            engine.Disconnect();
        }

        [Fact]
        public void SdfWithAPasswordGoesThroughTheCompactEngine()
        {
            DBEngine engine = Connect("shop.sdf", "secret");
            Assert.True(engine.Connected);
            Fill(engine);

            DBTable table = engine.OpenQuery("SELECT name FROM items WHERE qty = 7");
            Assert.Equal(1, table.RecordCount());
            Assert.Equal("plum", table.Fields["name"].AsString);
            engine.Disconnect();
            // The .sdf name with a password connects and leaves a file of that name in the folder.
            Assert.True(File.Exists(Path.Combine(folder, "shop.sdf")));
        }

        [Fact]
        public void ConnectionConfigWinsOverDatabaseName()
        {
            string configured = Path.Combine(folder, "configured.sqlite");
            // The Data Source in CONNECTION.CONFIG overrides DatabaseName, so configured.sqlite is
            // written and named.sdf never appears.
            File.WriteAllText(Path.Combine(folder, "CONNECTION.CONFIG"), "Data Source=" + configured + ";Version=3;");

            DBEngine engine = Connect("named.sdf");
            Fill(engine);
            engine.Disconnect();

            Assert.True(File.Exists(configured));
            Assert.False(File.Exists(Path.Combine(folder, "named.sdf")));

            // The key in lower case, last, with no semicolon after its value but a space.
            string lastEntry = Path.Combine(folder, "last.sqlite");
            File.WriteAllText(Path.Combine(folder, "CONNECTION.CONFIG"), "Version=3; data source=" + lastEntry + " ");
            Connect("named.sdf").Disconnect();
            // The file must appear at the path without the trailing space.
            Assert.True(File.Exists(lastEntry));
        }

        [Fact]
        public void FailuresGiveNullEmptyOrThrow()
        {
            DBEngine engine = Connect("errors.sqlite");
            Fill(engine);
            // A failing query gives null rather than throwing.
            Assert.Null(engine.OpenQuery("SELECT nothing FROM nowhere"));

            DBTable table = engine.OpenQuery("SELECT qty FROM items WHERE name = 'pear'");
            // A NULL column gives a null Value, "" as a string and 0 as an integer.
            Assert.Null(table.Fields[0].Value);
            Assert.Equal("", table.Fields[0].AsString);
            Assert.Equal(0, table.Fields[0].AsInteger);
            engine.Disconnect();

            // A name such as "server", with neither an .sdf nor a .sqlite extension, makes Connect
            // throw InvalidOperationException.
            Assert.Throws<InvalidOperationException>(() => Connect("server"));
        }
    }
}
