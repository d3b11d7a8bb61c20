/*
 * Two helpers shared by the tests: Filled makes a bitmap of one colour, and AssertSamePixels fails
 * unless two bitmaps have the same size and equal ARGB values at every pixel.
 */
using System.Drawing;
using Xunit;

namespace AssistGameHelper.Tests
{
    static class Pictures
    {
        public static Bitmap Filled(int width, int height, Color color)
        {
            Bitmap bmp = new Bitmap(width, height);
            using (Graphics g = Graphics.FromImage(bmp))
            {
                g.Clear(color);
            }
            return bmp;
        }

        public static void AssertSamePixels(Bitmap expected, Bitmap actual)
        {
            // Size is checked first, so the pixel loop never reads past the edge of the smaller
            // bitmap.
            Assert.Equal(expected.Size, actual.Size);
            for (int x = 0; x < expected.Width; x++)
                for (int y = 0; y < expected.Height; y++)
                    Assert.Equal(expected.GetPixel(x, y).ToArgb(), actual.GetPixel(x, y).ToArgb());
        }
    }
}
