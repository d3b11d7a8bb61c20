/*
 * Pins down ImageHelper's pixel routines on small bitmaps built with Pictures.Filled: comparison,
 * the byte round trip, thresholding, greying, cutting, cropping, format conversion and three
 * searches. Several tests also fix what a miss returns, which differs by method: (0, 0) from
 * FindTargetImage and GetImageContains, (-1, -1) or (0, 0) from FindGoalImage, and null from
 * GetColorBitmap and CutPartOfImage.
 */
using System.Drawing;
using System.Drawing.Imaging;
using AssistGameHelper;
using Xunit;

namespace AssistGameHelper.Tests
{
    public class ImageHelperTests
    {
        [Fact]
        public void SameComparesEveryPixel()
        {
            Bitmap a = Pictures.Filled(6, 4, Color.Green), b = Pictures.Filled(6, 4, Color.Green);
            Assert.True(ImageHelper.Same(a, b));
            // Changing only the bottom-right pixel shows that the comparison reaches the last row
            // and column.
            b.SetPixel(5, 3, Color.Red);
            Assert.False(ImageHelper.Same(a, b));
            Assert.False(ImageHelper.Same(a, null));
        }

        [Fact]
        public void ImageToByteAndBackKeepsSizeAndPixels()
        {
            Bitmap bmp = Pictures.Filled(5, 3, Color.Teal);
            bmp.SetPixel(4, 2, Color.Orange);
            Bitmap back = new Bitmap(ImageHelper.byteArrayToImage(ImageHelper.ImageToByte((Bitmap)bmp.Clone())));
            Pictures.AssertSamePixels(bmp, back);
        }

        [Fact]
        public void BWPicTurnsBrightPixelsBlackAndTheRestWhite()
        {
            // 221 is just above the threshold and turns black, while 220 itself turns white, the
            // same cut GetBloodData makes with its default of 220.
            Bitmap bmp = Pictures.Filled(2, 1, Color.FromArgb(221, 221, 221));
            bmp.SetPixel(1, 0, Color.FromArgb(220, 220, 220));
            Bitmap bw = ImageHelper.BWPic(bmp);
            Assert.Equal(Color.Black.ToArgb(), bw.GetPixel(0, 0).ToArgb());
            Assert.Equal(Color.White.ToArgb(), bw.GetPixel(1, 0).ToArgb());
        }

        [Fact]
        public void GreyProcessingGreysTheCallersBitmap()
        {
            Bitmap bmp = Pictures.Filled(5, 2, Color.FromArgb(200, 100, 50));
            // The same object comes back and its own pixel has changed, so callers lose the
            // colours of the bitmap they pass in.
            Assert.Same(bmp, ImageHelper.GreyProcessing(bmp));
            Assert.Equal(Color.FromArgb(124, 124, 124).ToArgb(), bmp.GetPixel(4, 1).ToArgb());
        }

        [Fact]
        public void CutPartOfImageCopiesARectangle()
        {
            Bitmap bmp = Pictures.Filled(10, 8, Color.Blue);
            bmp.SetPixel(3, 2, Color.Red);
            Bitmap part = ImageHelper.CutPartOfImage(bmp, new Rectangle(3, 2, 4, 5));
            Assert.Equal(PixelFormat.Format32bppArgb, part.PixelFormat);
            // The part must come out as 32-bit ARGB and equal a Clone of the same rectangle, red
            // corner included; a null image or a zero width gives null.
            Pictures.AssertSamePixels(bmp.Clone(new Rectangle(3, 2, 4, 5), PixelFormat.Format32bppArgb), part);
            Assert.Null(ImageHelper.CutPartOfImage(null, new Rectangle(0, 0, 2, 2)));
            Assert.Null(ImageHelper.CutPartOfImage(bmp, new Rectangle(0, 0, 0, 2)));
        }

        [Fact]
        public void GetColorBitmapCropsToTheColour()
        {
            Bitmap bmp = Pictures.Filled(20, 12, Color.White);
            bmp.SetPixel(10, 5, Color.Black);
            bmp.SetPixel(14, 8, Color.Black);
            Bitmap crop = ImageHelper.GetColorBitmap(bmp, Color.Black);
            // Black pixels at (10, 5) and (14, 8) give the crop (8, 4, 7, 5): it starts two
            // columns left of and one row above the first pixel of the colour and ends on the last
            // column and row holding it.
            Pictures.AssertSamePixels(bmp.Clone(new Rectangle(8, 4, 7, 5), PixelFormat.Format32bppArgb), crop);
            Assert.Null(ImageHelper.GetColorBitmap(bmp, Color.Red));
        }

        [Fact]
        public void Bit24To32KeepsThePixelsOpaque()
        {
            Bitmap bmp = new Bitmap(5, 3, PixelFormat.Format24bppRgb);
            bmp.SetPixel(4, 2, Color.FromArgb(10, 20, 30));
            Bitmap bmp32 = ImageHelper.Bit24To32(bmp);
            Assert.Equal(PixelFormat.Format32bppArgb, bmp32.PixelFormat);
            // The 24-bit source has no alpha channel, so its pixels read as opaque, and the 32-bit
            // copy must give the same ARGB values.
            Pictures.AssertSamePixels(bmp, bmp32);
        }

        [Fact]
        public void FindTargetImageGivesTheTopLeftOfAnExactMatch()
        {
            Bitmap source = Pictures.Filled(30, 20, Color.Black), target = Pictures.Filled(3, 2, Color.Red);
            source.SetPixel(8, 3, Color.Red);
            using (Graphics g = Graphics.FromImage(source))
            {
                g.FillRectangle(Brushes.Red, 12, 7, 3, 2);
            }
            // The lone red pixel at (8, 3) does not match, only the full 3 × 2 block at (12, 7)
            // does; a target that is absent gives (0, 0), the value the example checks with
            // Point.Empty.
            Assert.Equal(new Point(12, 7), ImageHelper.FindTargetImage(source, target));
            Assert.Equal(new Point(0, 0), ImageHelper.FindTargetImage(source, Pictures.Filled(3, 2, Color.Blue)));
        }

        [Fact]
        public void GetImageContainsLooksAtEveryRowOfThePart()
        {
            Bitmap source = Pictures.Filled(30, 20, Color.Black), part = Pictures.Filled(3, 3, Color.White);
            using (Graphics g = Graphics.FromImage(source))
            {
                g.FillRectangle(Brushes.White, 5, 2, 3, 1);
                g.FillRectangle(Brushes.White, 20, 10, 3, 1);
                g.FillRectangle(new SolidBrush(Color.FromArgb(250, 5, 0)), 20, 11, 3, 1);
                g.FillRectangle(Brushes.Blue, 20, 12, 3, 1);
            }
            source.SetPixel(21, 12, Color.Green);
            for (int x = 0; x < 3; x++)
            {
                part.SetPixel(x, 1, Color.Red);
                part.SetPixel(x, 2, Color.Blue);
            }
            // The white strip at (5, 2) matches only the part's top row, so skipping it shows the
            // rows below are compared too; at (20, 10) the second row differs from pure red by 5
            // in two channels and the third has a green pixel at (21, 12).
            Assert.Equal(new Point(20, 10), ImageHelper.GetImageContains(source, part, 5, 2));
            // A one-row red part is found on the (250, 5, 0) row with the same arguments.
            Assert.Equal(new Point(20, 11), ImageHelper.GetImageContains(source, Pictures.Filled(3, 1, Color.Red), 5, 2));
            // With the last argument 1 instead of 2, the search that hit at (20, 10) gives the (0,
            // 0) miss.
            Assert.Equal(new Point(0, 0), ImageHelper.GetImageContains(source, part, 5, 1));
        }

        [Fact]
        public void FindGoalImageFindsARunOfColour()
        {
            Bitmap bmp = Pictures.Filled(400, 500, Color.Black);
            using (Graphics g = Graphics.FromImage(bmp))
            {
                g.FillRectangle(Brushes.Lime, 150, 215, 5, 1);
                g.FillRectangle(Brushes.Lime, 140, 210, 6, 1);
            }
            Color color = Color.FromArgb(50, 200, 50);
            // The colour searched for is not the drawn lime exactly. With 6 in place of 5 nothing
            // is found and (-1, -1) comes back, while a null bitmap gives (0, 0), so the two
            // misses can be told apart.
            Assert.Equal(new Point(148, 212), ImageHelper.FindGoalImage(bmp, new Point(100, 200), color, 5));
            Assert.Equal(new Point(-1, -1), ImageHelper.FindGoalImage(bmp, new Point(100, 200), color, 6));
            Assert.Equal(new Point(0, 0), ImageHelper.FindGoalImage(null, new Point(100, 200), color));
        }
    }
}
