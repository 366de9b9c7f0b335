// Stand-in for OpenCvSharp.Extensions.BitmapConverter (the OpenCvSharp.Extensions library):
// converts System.Drawing.Bitmap <-> OpenCvSharp.Mat by copying pixel rows through LockBits.
using System;
using System.Drawing;
using System.Drawing.Imaging;

namespace OpenCvSharp.Extensions
{
    /// <summary>Copies pixels between <see cref="Bitmap"/> and <see cref="Mat"/>.</summary>
    public static class BitmapConverter
    {
        /// <summary>
        /// Converts a bitmap to a new Mat. 8bpp indexed gives CV_8UC1 (each palette entry's
        /// luminance; the index itself for a gray palette); every other format gives CV_8UC3 in
        /// BGR order (alpha of 32bpp images is dropped, other formats are first redrawn as 24bpp).
        /// </summary>
        public static Mat ToMat(Bitmap src)
        {
            if (src == null) throw new ArgumentNullException(nameof(src));
            int w = src.Width, h = src.Height;
            switch (src.PixelFormat)
            {
                case PixelFormat.Format8bppIndexed:
                    return FromIndexed8(src);
                case PixelFormat.Format24bppRgb:
                    return CopyIn(src, PixelFormat.Format24bppRgb, MatType.CV_8UC3, 3, 3);
                // 32bpp ARGB and PARGB sources give a three-channel Mat here, with alpha dropped,
                // unlike OpenCvSharp, which keeps them as four-channel CV_8UC4.
                case PixelFormat.Format32bppArgb:
                case PixelFormat.Format32bppRgb:
                case PixelFormat.Format32bppPArgb:
                    return CopyIn(src, src.PixelFormat, MatType.CV_8UC3, 4, 3);
                // Any other pixel format is redrawn on white as 24bpp and gives CV_8UC3 in this
                // stub, unlike OpenCvSharp, which throws for pixel formats it does not handle.
                default:
                    using (var tmp = new Bitmap(w, h, PixelFormat.Format24bppRgb))
                    {
                        using (var g = Graphics.FromImage(tmp))
                        {
                            g.Clear(Color.White);
                            g.DrawImage(src, new Rectangle(0, 0, w, h));
                        }
                        return CopyIn(tmp, PixelFormat.Format24bppRgb, MatType.CV_8UC3, 3, 3);
                    }
            }
        }

        /// <summary>
        /// Converts a Mat to a new bitmap: CV_8UC1 gives 8bpp indexed with a gray palette,
        /// CV_8UC3 (BGR) gives 24bpp, CV_8UC4 (BGRA) gives 32bpp ARGB.
        /// </summary>
        public static Bitmap ToBitmap(Mat src)
        {
            if (src == null) throw new ArgumentNullException(nameof(src));
            if (src.Empty()) throw new ArgumentException("Mat is empty.", nameof(src));
            if (src.Dims > 2) throw new ArgumentException("Only 2-dimensional Mats are supported.", nameof(src));
            if (src.Depth() != MatType.CV_8U)
                throw new NotSupportedException("Only 8-bit unsigned Mats can be converted to a Bitmap (depth " + src.Depth() + ").");

            PixelFormat fmt;
            int ch = src.Channels();
            switch (ch)
            {
                case 1: fmt = PixelFormat.Format8bppIndexed; break;
                case 3: fmt = PixelFormat.Format24bppRgb; break;
                case 4: fmt = PixelFormat.Format32bppArgb; break;
                default: throw new NotSupportedException("Mats with " + ch + " channels cannot be converted to a Bitmap.");
            }

            int width = src.Width, height = src.Height;
            var bmp = new Bitmap(width, height, fmt);
            if (fmt == PixelFormat.Format8bppIndexed)
                SetGrayPalette(bmp);

            var data = bmp.LockBits(new Rectangle(0, 0, bmp.Width, bmp.Height), ImageLockMode.WriteOnly, fmt);
            try
            {
                long rowBytes = (long)width * ch;
                long matStep = src.Step();
                unsafe
                {
                    byte* srcBase = (byte*)src.Data.ToPointer();
                    byte* dstBase = (byte*)data.Scan0.ToPointer();
                    for (int y = 0; y < height; y++)
                        Buffer.MemoryCopy(srcBase + y * matStep, dstBase + (long)y * data.Stride, rowBytes, rowBytes);
                }
            }
            finally
            {
                bmp.UnlockBits(data);
            }
            return bmp;
        }

        /// <summary>Gives an 8bpp indexed bitmap the palette 0..255 gray.</summary>
        internal static void SetGrayPalette(Bitmap bmp)
        {
            ColorPalette pal = bmp.Palette;
            for (int i = 0; i < pal.Entries.Length && i < 256; i++)
                pal.Entries[i] = Color.FromArgb(255, i, i, i);
            bmp.Palette = pal;
        }

        // Copies rows of srcBpp bytes per pixel into a Mat of dstCh channels (first dstCh bytes of each pixel).
        private static Mat CopyIn(Bitmap src, PixelFormat lockFormat, MatType type, int srcBpp, int dstCh)
        {
            int w = src.Width, h = src.Height;
            var mat = new Mat(h, w, type);
            var data = src.LockBits(new Rectangle(0, 0, w, h), ImageLockMode.ReadOnly, lockFormat);
            try
            {
                long matStep = mat.Step();
                unsafe
                {
                    byte* dstBase = (byte*)mat.Data.ToPointer();
                    byte* srcBase = (byte*)data.Scan0.ToPointer();
                    for (int y = 0; y < h; y++)
                    {
                        byte* s = srcBase + (long)y * data.Stride;
                        byte* d = dstBase + y * matStep;
                        if (srcBpp == dstCh)
                        {
                            long n = (long)w * dstCh;
                            Buffer.MemoryCopy(s, d, n, n);
                        }
                        else
                        {
                            for (int x = 0; x < w; x++, s += srcBpp, d += dstCh)
                                for (int c = 0; c < dstCh; c++)
                                    d[c] = s[c];
                        }
                    }
                }
            }
            finally
            {
                src.UnlockBits(data);
            }
            return mat;
        }

        private static Mat FromIndexed8(Bitmap src)
        {
            int w = src.Width, h = src.Height;
            // Look-up table from palette index to gray level (identity for a gray palette).
            var lut = new byte[256];
            Color[] entries = src.Palette.Entries;
            for (int i = 0; i < 256; i++)
            {
                // Each palette index is mapped to its entry's gray level here, unlike OpenCvSharp,
                // which copies the raw index bytes into the Mat.
                if (i < entries.Length)
                {
                    Color c = entries[i];
                    lut[i] = (c.R == c.G && c.G == c.B)
                        ? c.R
                        : (byte)Math.Min(255, (int)Math.Round(0.299 * c.R + 0.587 * c.G + 0.114 * c.B));
                }
                else
                {
                    lut[i] = (byte)i;
                }
            }

            var mat = new Mat(h, w, MatType.CV_8UC1);
            var data = src.LockBits(new Rectangle(0, 0, w, h), ImageLockMode.ReadOnly, PixelFormat.Format8bppIndexed);
            try
            {
                long matStep = mat.Step();
                unsafe
                {
                    byte* dstBase = (byte*)mat.Data.ToPointer();
                    byte* srcBase = (byte*)data.Scan0.ToPointer();
                    for (int y = 0; y < h; y++)
                    {
                        byte* s = srcBase + (long)y * data.Stride;
                        byte* d = dstBase + y * matStep;
                        for (int x = 0; x < w; x++)
                            d[x] = lut[s[x]];
                    }
                }
            }
            finally
            {
                src.UnlockBits(data);
            }
            return mat;
        }
    }
}
