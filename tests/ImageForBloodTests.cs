/*
 * Checks that ImageForBlood reads numbers back from samples written into the database file it
 * loads from. The test draws the digits 0 to 9 from rectangles, cuts each digit's 6 × 9 window as
 * the example program does and stores it under the password "1234". It then draws two numbers on a
 * navy screen and expects them back in row order, and expects null for a picture with nothing
 * bright in it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using AssistGameHelper;
using Xunit;

namespace AssistGameHelper.Tests
{
    public class ImageForBloodTests
    {
        // Digits 5 × 8 pixels, six apart, drawn from seven segments (a top, b top right, c bottom
        // right, d bottom, e bottom left, f top left, g middle) and, for 1, h middle and i flag.
        static readonly Dictionary<char, Rectangle> Segments = new Dictionary<char, Rectangle>
        {
            { 'a', new Rectangle(0, 0, 5, 1) }, { 'b', new Rectangle(4, 0, 1, 5) }, { 'c', new Rectangle(4, 4, 1, 4) },
            { 'd', new Rectangle(0, 7, 5, 1) }, { 'e', new Rectangle(0, 4, 1, 4) }, { 'f', new Rectangle(0, 0, 1, 5) },
            { 'g', new Rectangle(0, 4, 5, 1) }, { 'h', new Rectangle(2, 0, 1, 8) }, { 'i', new Rectangle(1, 1, 1, 1) },
        };
        /// <summary>
        /// Each string lists the segments of the digit at its index, and Draw looks them up by
        /// digit - '0', so "dhi" draws 1 as a bottom bar, a middle upright and a flag.
        /// </summary>
        static readonly string[] Digits = { "abcdef", "dhi", "abged", "abgcd", "fgbc", "afgcd", "afgedc", "abc", "abcdefg", "abcdfg" };

        static void Draw(Bitmap bmp, string number, int x, int y)
        {
            using (Graphics g = Graphics.FromImage(bmp))
            {
                foreach (char digit in number)
                {
                    foreach (char segment in Digits[digit - '0'])
                    {
                        Rectangle r = Segments[segment];
                        g.FillRectangle(Brushes.White, x + r.X, y + r.Y, r.Width, r.Height);
                    }
                    // Digits are 5 pixels wide with one blank column, so each one sits in its own
                    // 6-column step, matching the 1 + 6 × d cuts below.
                    x += 6;
                }
            }
        }

        [Fact]
        public void GetBloodDataReadsEachRowOfDigits()
        {
            // The samples: each digit's 6 × 9 window, cut as GetBloodData cuts it.
            Bitmap digits = Pictures.Filled(70, 12, Color.Black);
            // Drawn at (4, 2), the crop below keeps two blank columns and one blank row before the
            // first digit, as GetColorBitmapCropsToTheColour shows, so the window at 1 + 6 × d
            // holds one blank column and one blank row before digit d.
            Draw(digits, "0123456789", 4, 2);
            digits = ImageHelper.GetColorBitmap(ImageHelper.BWPic(digits), Color.Black);
            string path = Path.Combine(Application.StartupPath, "Data", "AssistData.dat");
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            SqlLiteHelper.CreatTable(path, "1234", SqlLiteHelperTests.Schema);
            SqlLiteHelper.ConnSqlLiteDbPath = path;
            for (int d = 0; d < 10; d++)
            {
                byte[] sample = ImageHelper.ImageToByte(ImageHelper.CutPartOfImage(digits, new Rectangle(1 + 6 * d, 0, 6, 9)));
                SqlLiteHelper.InsertData("1234", d.ToString(), BitConverter.ToString(sample), null, null, null, null, null);
            }

            Bitmap screen = Pictures.Filled(60, 40, Color.Navy);
            // After cropping, "123" starts at column 2 and row 1 and "45" at column 8 and row 16,
            // so their windows sit at rows 0 and 15 with the samples' margins. The crop is 24 rows
            // high, over 20, so after row 0 GetBloodData skips ten rows and does not read "123"
            // again.
            Draw(screen, "123", 10, 5);
            Draw(screen, "45", 16, 20);
            ImageForBlood blood = new ImageForBlood();
            Assert.Equal(new List<int> { 123, 45 }, blood.GetBloodData(screen));
            // Grey 128 is not above the threshold, so no pixel turns black and GetBloodData
            // returns null.
            Assert.Null(blood.GetBloodData(Pictures.Filled(20, 20, Color.Gray)));
        }
    }
}
