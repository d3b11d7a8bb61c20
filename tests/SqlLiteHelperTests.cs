/*
 * Exercises SqlLiteHelper against new password-protected database files made from the shipped
 * schema. Each test calls NewDatabase before any helper, because that call both creates the file
 * and sets the static path. Each write helper is also called with a wrong password; the test
 * expects an SQLiteException and no change, and then uses OpenHandles to check that no file
 * descriptor is left open on the database.
 */
using System;
using System.Data;
using System.Data.SQLite;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using AssistGameHelper;
using Xunit;

namespace AssistGameHelper.Tests
{
    public class SqlLiteHelperTests
    {
        /// <summary>
        /// Read once from the output folder; ImageForBloodTests builds its database from the same
        /// schema.
        /// </summary>
        internal static readonly string Schema = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "AssistData.sql"));

        // A new database made with the shipped schema, which the helpers then point at.
        static string NewDatabase()
        {
            // A fresh file name for each call, so rows from other tests never show up in the
            // counts.
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".dat");
            SqlLiteHelper.CreatTable(path, "1234", Schema);
            SqlLiteHelper.ConnSqlLiteDbPath = path;
            return path;
        }

        [DllImport("libc")]
        static extern int readlink(string path, byte[] buffer, int size);

        // How many of this process's file descriptors are open on path.
        static int OpenHandles(string path)
        {
            byte[] buffer = new byte[4096];
            // Each entry in /proc/self/fd is a link to an open file, and readlink writes its
            // target path into the buffer. A failing readlink gives -1, which Math.Max turns into
            // an empty string that matches no path.
            return Directory.GetFiles("/proc/self/fd").Count(fd => Encoding.UTF8.GetString(buffer, 0, Math.Max(0, readlink(fd, buffer, buffer.Length))) == path);
        }

        static DataTable All()
        {
            // Ordered by rowid, so the tests' row indexes follow insertion order.
            return SqlLiteHelper.GetDataTable("select * from test order by rowid", "1234");
        }

        [Fact]
        public void CreatTableMakesAFileThatOpensOnlyWithItsPassword()
        {
            string path = NewDatabase();
            Assert.True(File.Exists(path));
            Assert.Equal(9, All().Columns.Count);
            // A wrong password gives null from GetDataTable rather than an exception, unlike the
            // write helpers.
            Assert.Null(SqlLiteHelper.GetDataTable("select * from test", "4321"));
            Assert.Equal(0, OpenHandles(path));
            // An unencrypted SQLite file keeps its CREATE TABLE text readable, so its absence
            // shows that the password encrypted the file.
            Assert.DoesNotContain("CREATE TABLE", File.ReadAllText(path).ToUpperInvariant());
        }

        [Fact]
        public void InsertDataRowsComeBackAndAWrongPasswordChangesNothing()
        {
            string path = NewDatabase();
            SqlLiteHelper.InsertData("1234", "1", "0A-0B", "t", "npc", new byte[] { 1, 2 }, "g", "here");
            // The data argument takes a byte array in one call and a string in the other.
            Assert.Throws<SQLiteException>(() => SqlLiteHelper.InsertData("0000", "2", "0C", "t", "npc", "data", "g", "here"));
            Assert.Equal(0, OpenHandles(path));
            DataTable table = All();
            Assert.Equal(1, table.Rows.Count);
            // Columns 0 and 1 are the two that ImageForBlood reads as the digit and its sample.
            Assert.Equal("1", table.Rows[0][0]);
            Assert.Equal("0A-0B", table.Rows[0][1]);
            Assert.Equal(new byte[] { 1, 2 }, table.Rows[0]["GameData"]);
            Assert.Equal("here", table.Rows[0]["GameLoction"]);
        }

        [Fact]
        public void UpdatadataSetsTextOnlyWhereUrlMatches()
        {
            string path = NewDatabase();
            using (SQLiteConnection con = new SQLiteConnection("Data Source=" + path))
            {
                con.SetPassword("1234");
                con.Open();
                // Rows are inserted directly with only url set, two of them "a", so text starts
                // out null in all three.
                foreach (string url in new[] { "a", "b", "a" })
                {
                    using (SQLiteCommand cmd = new SQLiteCommand("insert into test(url) values(@url)", con))
                    {
                        cmd.Parameters.AddWithValue("@url", url);
                        cmd.ExecuteNonQuery();
                    }
                }
            }
            SqlLiteHelper.Updatadata("1234", "new", "a");
            Assert.Throws<SQLiteException>(() => SqlLiteHelper.Updatadata("0000", "wrong", "b"));
            Assert.Equal(0, OpenHandles(path));
            DataTable table = All();
            // Both "a" rows get "new", the "b" row stays null, and the wrong-password call changed
            // nothing.
            Assert.Equal(new object[] { "new", DBNull.Value, "new" },
                new[] { table.Rows[0]["text"], table.Rows[1]["text"], table.Rows[2]["text"] });
        }

        [Fact]
        public void DelegateDataRemovesRowsWhoseFiveColumnsMatch()
        {
            string path = NewDatabase();
            SqlLiteHelper.InsertData("1234", "one", "p1", "t", "npc", "d", "g", "l");
            SqlLiteHelper.InsertData("1234", "two", "p2", "t", "npc", "d", "g", "l");
            SqlLiteHelper.InsertData("1234", "kept", "p3", "t", "npc", "d", "g", "other");
            // The first two rows match on all five columns and are deleted; the third differs only
            // in its location and stays.
            SqlLiteHelper.delegateData("1234", "t", "npc", "d", "g", "l");
            // The wrong-password call aims at the kept row, which must still be there afterwards.
            Assert.Throws<SQLiteException>(() => SqlLiteHelper.delegateData("0000", "t", "npc", "d", "g", "other"));
            Assert.Equal(0, OpenHandles(path));
            DataTable table = All();
            Assert.Equal(1, table.Rows.Count);
            Assert.Equal("kept", table.Rows[0]["GameName"]);
        }

        [Fact]
        public void ImageToBytesAndBackKeepsSizeAndPixels()
        {
            Bitmap bmp = Pictures.Filled(4, 3, Color.Black);
            bmp.SetPixel(1, 2, Color.FromArgb(248, 0, 0));
            bmp.SetPixel(3, 0, Color.FromArgb(0, 128, 248));
            // The round trip must keep the size and both coloured pixels.
            Bitmap back = new Bitmap(SqlLiteHelper.byteArrayToImage(SqlLiteHelper.ImageToBytes(bmp)));
            Pictures.AssertSamePixels(bmp, back);
        }
    }
}
