/*
 * Recognises the numbers in a health display. The constructor loads digit samples from a local
 * password-protected SQLite file into memory once. GetBloodData then makes the screenshot
 * two-tone, slides a 6×9 window over it, and compares each window's bytes with those samples. Each
 * sample row holds the digit text in its first column and the window bytes as BitConverter hex
 * text in its second, so samples only match if they were made with the same ImageHelper calls used
 * here. image and GetDataTable do the reading, and numberHelper holds one sample.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.Linq.Expressions;
using System.Data;
using System.Data.SQLite;
using System.Windows.Forms;

namespace AssistGameHelper
{
    public class ImageForBlood
    {
        //运行时缓存
        private List<numberHelper> list;

        //获取所有图片数据
        public ImageForBlood()
        {
          GetAllImageData();
        }
        //获取所有图片数据并进行转bit【数据来源于数据库】 
        void GetAllImageData()
        {
            list = new List<numberHelper>( );
            string sql = "select * from test ";
           // The cache is loaded with a fixed password. If the query fails, GetDataTable gives
           // null, image returns an empty list, every lookup misses, and GetBloodData returns
           // null.
           list = image( sql, "1234");
        }

        public List<int> GetBloodData(Bitmap bmp,  int tem=220)//获取血量
        {
            string result = string.Empty; //最终结果
            List<int> returnlist =null;  //返回结果
            if (bmp == null)//判断传入参数validate
            {
                return null;
            }
            bmp = ImageHelper.BWPic(bmp, tem);//降低精度且二值化 
            if (bmp == null) { return null; }
             bmp = ImageHelper.GetColorBitmap(bmp, Color.Black);
             if (bmp == null)
             {
                 return null;
             }
            int numberRows = 0;//标记
            bool rowHasDigit = false;//标记
            for (int i = 0; i < bmp.Height; i++)//逐行
            {
                for (int j = 0; j < bmp.Width; j++)//逐列读取
                {
                    // Every pixel is tried as the top-left corner of a 6×9 window. The window's
                    // bytes become dash-separated hex text so they can be compared as a string
                    // with the stored samples.
                    byte[] bmpBinary = ImageHelper.ImageToByte(ImageHelper.CutPartOfImage(bmp, new Rectangle(j, i, 6, 9)));//截取局部图片
                    string bmpText = BitConverter.ToString(bmpBinary);
                    numberHelper number = list.Find(num => num.bmp == bmpText);//图片转文本进行查找比对
                    if (number != null)
                    {
                        result += number.number;
                        // Together with the loop's own increment, this moves five columns on, past
                        // the digit just matched.
                        j = j + 4;//进行优化，加速
                        rowHasDigit = true;
                    }
                }
                // A row that held any digit ends one number with '/'. On images taller than 20
                // pixels the next ten rows are also skipped, so the same digits are not read again
                // from the rows below. The post-increment means the third row with a match ends
                // the scan.
                if (rowHasDigit)
                {
                    result += "/";//数值和数值之间用/分割
                    if (bmp.Height>20)//转换成一行，加速
                    {
                        i = i + 10;
                    }                 
                    rowHasDigit = false;
                    if (numberRows++ == 2)//假定 数据所在行数 保证 2行后跳出
                    {
                        break;
                    }
                }
            }
            if (!string.IsNullOrEmpty(result.Trim()))//返回结果字符串
            {
                returnlist = new List<int>();
                // A non-empty result always ends in '/', which is cut before splitting. Example:
                // 1,2,3 matched in one row and 4,5 in a later one give '123/45/', then '123/45',
                // then [123, 45]. Pieces that do not parse are dropped, and with no match at all
                // the method returns null rather than an empty list.
                result = result.Substring(0, result.Length - 1);
                string[] arr = result.Split('/');//取除最后一个/
                int resultValue = 0;
                foreach (var item in arr)//创建如果字符串转换成int类型成功的返回数组
                {
                    if (int.TryParse(item,out resultValue))
                    {
                        returnlist.Add(resultValue);
                    }
                }
            }
            return returnlist;
        }

        //数据库连接字符串
        public static string ConnString
        {
            // Points to a fixed file under the program folder; this class does not use
            // SqlLiteHelper.ConnSqlLiteDbPath.
            get { return string.Format("Data Source={0}", Application.StartupPath + "\\Data\\AssistData.dat"); }
        }

        //读取图片数据
        public static List<numberHelper> image(string sql, string pwd)
        {
            List<numberHelper> numbers = new List<numberHelper>();
            DataTable dataTable = GetDataTable(sql, pwd);
            if (dataTable != null && dataTable.Rows.Count > 0)
            {
                for (int i = 0; i < dataTable.Rows.Count; i++)
                {
                    // Column 0 becomes the digit text and column 1 the sample bytes, so the
                    // table's column order decides the mapping.
                    numbers.Add(new numberHelper(dataTable.Rows[i][0].ToString(), dataTable.Rows[i][1].ToString()));
                }
            }
            return numbers;
        }

        //查询所有数据
        public static DataTable GetDataTable(string sSQL, string pwd)
        {
            DataTable dataTable = null;
            // Any exception is swallowed. The result is null if the failure came before the table
            // was created, otherwise it is the table as far as Fill got. The command and
            // connection are disposed when the using block ends.
            try
            {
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

            }
            return dataTable;
        }
    }

    public class numberHelper
    {
        public string number;
        public string bmp;
        public numberHelper(string numbers, string bmps)
        {
            bmp = bmps;
            number = numbers;
        }
    }
}
