/*
 * Static helpers around one password-protected SQLite file whose path comes from
 * ConnSqlLiteDbPath. They cover a query returning a DataTable, parameterised insert, update and
 * delete on the test table, conversion between images and bytes, and creation of a new database.
 * ConnSqlLiteDbPath must be set before the data methods are called, while CreatTable takes its own
 * path. Each write method opens its own connection, wraps its single command in a transaction, on
 * failure rolls back and rethrows the error, and always disposes the command and closes the
 * connection, which releases the file.
 */
using System.Data.SQLite;
using System.Data;
using System.Data.Common;
using System.Drawing;
using System.IO;

namespace AssistGameHelper
{
    public abstract class SqlLiteHelper
    {
        //数据库位置
        public static string ConnSqlLiteDbPath = string.Empty;
        /// <summary>
        /// Built fresh on every call from whatever ConnSqlLiteDbPath holds at that moment.
        /// </summary>
        public static string ConnString
        {
            get { return string.Format("Data Source={0}", ConnSqlLiteDbPath); } 
        }

        /// <summary>
        /// 通过以上方法返回的DATATABLE就算查询数据库成功，如果0条语句也会返回一个表格，
        /// 所以在判断是否返回成功时要判断返回结果的行数是否为0
        /// </summary>
        public static DataTable GetDataTable(string sSQL, string pwd)//查询所有数据
        {
            DataTable dataTable = null;
            try
            {
                // Here the command and connection are disposed when the using block ends, which
                // releases the file. Errors are swallowed and give null, so a table always means
                // the query succeeded.
                using (SQLiteConnection con = new SQLiteConnection(ConnString))
                using (SQLiteCommand sqleCommand = new SQLiteCommand())
                {
                    con.SetPassword(pwd);
                    con.Open();
                    sqleCommand.CommandText = sSQL;
                    sqleCommand.Connection = con;
                    SQLiteDataAdapter sqleDataAdapter = new SQLiteDataAdapter(sqleCommand);
                    dataTable = new DataTable();
                    sqleDataAdapter.Fill(dataTable);
                }
            }
            catch
            {
                dataTable = null;
            }
            return dataTable;
        }
        //插入数据
        public static void InsertData(string pwd, string GameName, string GamePlace, string DataType, string GameNpc,
                                                          object GameData, string Gametype, string GameLoction)
        {
            DbTransaction tran = null;
            SQLiteConnection con = new SQLiteConnection(ConnString);
            try
            {
                con.SetPassword(pwd);
                con.Open();
                tran = con.BeginTransaction();
                using (SQLiteCommand cmd = new SQLiteCommand(con))
                {
                    // Values are bound as parameters, not pasted into the text, so quotes in them
                    // cannot change the statement. GameData is passed as object, so a byte array
                    // can be bound as well as text.
                    cmd.CommandText = @"insert into test(GameName,GamePlace,DataType,GameNpc,GameData,Gametype,GameLoction) values(@GameName,@GamePlace,@DataType,@GameNpc,@GameData,@Gametype,@GameLoction)";
                    cmd.Parameters.AddWithValue("@GameName", GameName);
                    cmd.Parameters.AddWithValue("@GamePlace", GamePlace);
                    cmd.Parameters.AddWithValue("@DataType", DataType);
                    cmd.Parameters.AddWithValue("@GameNpc", GameNpc);
                    cmd.Parameters.AddWithValue("@GameData", GameData);
                    cmd.Parameters.AddWithValue("@Gametype", Gametype);
                    cmd.Parameters.AddWithValue("@GameLoction", GameLoction);
                    cmd.ExecuteNonQuery();
                }
                tran.Commit();
            }
            catch
            {
                // tran stays null if the failure came before BeginTransaction, for example when
                // opening fails, so there is nothing to roll back then.
                if (tran != null)
                {
                    tran.Rollback();
                }
                throw;
            }
            finally
            {
                con.Close();
            }
        }
        //构造图片转换函数
        public static byte[] ImageToBytes(Image image)
        {
            MemoryStream ms = new MemoryStream();
            // Always encodes as GIF, whatever the source format; byteArrayToImage reads such bytes
            // back.
            image.Save(ms, System.Drawing.Imaging.ImageFormat.Gif);
            return ms.ToArray();
        }
        //构造byte转图片函数
        public static Image byteArrayToImage(byte[] byteArray)
        {
            // The stream is left open because Image.FromStream needs it for as long as the
            // returned image is in use.
            MemoryStream ms = new MemoryStream(byteArray);
            Image returnImage = Image.FromStream(ms);
            return returnImage;
        }
        //更新数据
        public static void Updatadata(string pwd, string text, string url)
        {
            DbTransaction tran = null;
            SQLiteConnection con = new SQLiteConnection(ConnString);
            try
            {
                con.SetPassword(pwd);
                con.Open();
                tran = con.BeginTransaction();
                using (SQLiteCommand cmd = new SQLiteCommand(con))
                {
                    // Every row whose url matches gets the new text. If no row matches, nothing
                    // changes and no error is raised.
                    cmd.CommandText = @" update test set text=@text where url=@url";
                    cmd.Parameters.AddWithValue("@text", text);
                    cmd.Parameters.AddWithValue("@url", url);
                    cmd.ExecuteNonQuery();
                }
                tran.Commit();
            }
            catch
            {
                if (tran != null)
                {
                    tran.Rollback();
                }
                throw;
            }
            finally
            {
                con.Close();
            }
        }
        public static void delegateData(string pwd, string dateType, string GameNpc, object GameData, string GameType,
            string GameLoction)
        {
            DbTransaction tran = null;
            SQLiteConnection con = new SQLiteConnection(ConnString);
            try
            {
                con.SetPassword(pwd);
                con.Open();
                tran = con.BeginTransaction();
                using (SQLiteCommand cmd = new SQLiteCommand(con))
                {
                    // A row is removed only when all five of these columns equal the given values.
                    // GameName and GamePlace are not compared, so several rows can be deleted at
                    // once.
                    cmd.CommandText = @" delete from test where DataType=@DataType and GameNpc=@GameNpc and GameData=@GameData and GameType=@GameType and GameLoction=@GameLoction";
                    cmd.Parameters.AddWithValue("@DataType",dateType);
                    cmd.Parameters.AddWithValue("@GameNpc", GameNpc);
                    cmd.Parameters.AddWithValue("@GameData", GameData);
                    cmd.Parameters.AddWithValue("@GameType", GameType);
                    cmd.Parameters.AddWithValue("@GameLoction", GameLoction);
                    cmd.ExecuteNonQuery();
                }
                tran.Commit();
            }
            catch
            {
                if (tran != null)
                {
                    tran.Rollback();
                }
                throw;
            }
            finally
            {
                con.Close();
            }
        }
        /// <summary>
        /// 创建一个数据库
        /// </summary>
        /// <param name="path">文件所在路径</param>
        /// <param name="pwd">数据库密码</param>
        public static void CreatTable(string path, string pwd,string SQL)
        {
            // The file is made first, and the password is set through the connection string
            // builder so the new database is opened with it. SQL is then run once on it, and the
            // command and connection are released even when it fails. Exceptions reach the
            // caller, and ConnSqlLiteDbPath is neither used nor changed.
            SQLiteConnection.CreateFile(path);
            SQLiteConnection sqliteConn = new SQLiteConnection();
            SQLiteConnectionStringBuilder conndb = new SQLiteConnectionStringBuilder();
            conndb.DataSource = path;
            conndb.Password = pwd;
            sqliteConn.ConnectionString = conndb.ToString();
            sqliteConn.Open();
            SQLiteCommand command = new SQLiteCommand
            {
                CommandText = SQL,
                Connection = sqliteConn
            };
            try
            {
                command.ExecuteNonQuery();
            }
            finally
            {
                command.Dispose();
                sqliteConn.Close();
            }
        }
    }
    
}
