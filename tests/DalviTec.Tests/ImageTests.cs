/*
 * Exercises the PicHelper and ImageImp image helpers on bitmaps drawn in code or saved to temp
 * files. Bubbles draws a grid of outlined rectangles, and all three box detectors must report the
 * same left and top edges for it. The other cases check thumbnail letterboxing and rotated sizes,
 * the check for a file held open, and loading a saved picture as a one-channel Mat.
 */
using CutImageUnits;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using Xunit;

namespace DalviTec.Tests
{
    public class ImageTests
    {
        /// <summary>
        /// rows x cols outlined 30x20 bubbles, 50 px apart across and 40 px down, the first at (20,15).
        /// </summary>
        internal static Bitmap Bubbles(int rows, int cols)
        {
            // Bubbles(3,4) is 240x150 and Bubbles(1,2) is 140x70; the 140 is the width
            // ReadPaperImgLoadsAFileInGray checks.
            Bitmap bmp = new Bitmap(40 + 50 * cols, 30 + 40 * rows, PixelFormat.Format24bppRgb);
            using (Graphics g = Graphics.FromImage(bmp))
            using (Pen pen = new Pen(Color.Black, 2))
            {
                g.Clear(Color.White);
                for (int r = 0; r < rows; r++)
                    for (int c = 0; c < cols; c++)
                        g.DrawRectangle(pen, 20 + 50 * c, 15 + 40 * r, 30, 20);
            }
            return bmp;
        }

        [Fact]
        public void BothDetectorsFindTheBubbleGrid()
        {
            using (Bitmap bmp = Bubbles(3, 4))
            {
                PicHelper.FindBundingBox(bmp, out Size size, out List<int> xs, out List<int> ys);
                // Expected edges sit 3 px left of and above each drawn corner: x 20, 70, 120, 170
                // become 17, 67, 117, 167, and y 15, 55, 95 become 12, 52, 92.
                Assert.Equal(new[] { 17, 67, 117, 167 }, xs);
                Assert.Equal(new[] { 12, 52, 92 }, ys);
                Assert.Equal(new Size(35, 25), size);

                PicHelper.FindBundingBoxByOpenCV(bmp, out size, out xs, out ys);
                Assert.Equal(new[] { 17, 67, 117, 167 }, xs);
                Assert.Equal(new[] { 12, 52, 92 }, ys);
                // The OpenCV detector reports boxes one pixel larger each way than the pixel scan;
                // the MissExam variant's size is not asserted.
                Assert.Equal(new Size(36, 26), size);

                PicHelper.FindBundingBoxByOpenCVMissExam(bmp, out size, out xs, out ys);
                Assert.Equal(new[] { 17, 67, 117, 167 }, xs);
                Assert.Equal(new[] { 12, 52, 92 }, ys);
            }
        }

        [Fact]
        public void ThumbnailLetterboxesAndRotateSwapsSides()
        {
            string src = Path.GetTempFileName() + ".png", dst = Path.GetTempFileName() + ".jpg";
            using (Bitmap bmp = new Bitmap(400, 200))
            {
                using (Graphics g = Graphics.FromImage(bmp)) g.Clear(Color.Red);
                bmp.Save(src, ImageFormat.Png);
                using (Bitmap turned = ImageImp.rotateImage(bmp, 90))
                    Assert.Equal(new Size(200, 400), turned.Size);
            }
            // The 400x200 source fits the 200x150 thumbnail as 200x100, which leaves 25-pixel
            // bands top and bottom: (100,10) lies in a band and is light, while (100,75) lies in
            // the red middle.
            Assert.True(ImageImp.GetPicThumbnail(src, dst, 150, 200, 90));
            using (Bitmap thumb = new Bitmap(dst))
            {
                Assert.Equal(new Size(200, 150), thumb.Size);
                Assert.True(thumb.GetPixel(100, 10).G > 200);
                Assert.True(thumb.GetPixel(100, 75).G < 60);
            }
            // A tall picture is scaled down to the height too, here to 37x150 in the middle.
            using (Bitmap bmp = new Bitmap(100, 400))
            {
                using (Graphics g = Graphics.FromImage(bmp)) g.Clear(Color.Red);
                bmp.Save(src, ImageFormat.Png);
            }
            Assert.True(ImageImp.GetPicThumbnail(src, dst, 150, 200, 90));
            using (Bitmap thumb = new Bitmap(dst))
            {
                // The 100x400 source scaled to height 150 is 37 wide and spans about x 81 to 118,
                // so x 100 is red and x 70 falls in the light margin.
                Assert.True(thumb.GetPixel(100, 75).G < 60);
                Assert.True(thumb.GetPixel(70, 75).G > 200);
            }
        }

        [Fact]
        public void FileIsUsedOnlyWhileHeldOpen()
        {
            string path = Path.GetTempFileName();
            // FileShare.None holds the file exclusively, so it counts as used only inside this
            // using; a path that does not exist reports false.
            using (File.Open(path, FileMode.Open, FileAccess.ReadWrite, FileShare.None))
                Assert.True(ImageImp.FileIsUsed(path));
            Assert.False(ImageImp.FileIsUsed(path));
            Assert.False(ImageImp.FileIsUsed(path + ".missing"));
        }

        [Fact]
        public void ReadPaperImgLoadsAFileInGray()
        {
            string path = Path.GetTempFileName() + ".png";
            using (Bitmap bmp = Bubbles(1, 2)) bmp.Save(path, ImageFormat.Png);
            using (OpenCvSharp.Mat m = ImageImp.ReadPaperImg(path))
            {
                Assert.Equal(1, m.Channels());
                Assert.Equal(140, m.Width);
                // Pixel (5,5) lies in the white margin above and left of the first bubble, so its
                // gray value is 255.
                Assert.Equal(255, m.At<byte>(5, 5));
            }
        }
    }
}
