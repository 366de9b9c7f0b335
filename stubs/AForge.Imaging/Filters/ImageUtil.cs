// Part of the stand-in for AForge.Imaging: shared helpers of the filters (8bpp gray bitmaps, LockBits pixel reads and writes).
using System;
using System.Drawing;
using System.Drawing.Imaging;

namespace AForge.Imaging.Filters
{
    internal static class ImageUtil
    {
        /// <summary>New 8bpp indexed bitmap with the palette 0..255 gray.</summary>
        public static Bitmap CreateGrayscale(int width, int height)
        {
            var bmp = new Bitmap(width, height, PixelFormat.Format8bppIndexed);
            ColorPalette pal = bmp.Palette;
            for (int i = 0; i < pal.Entries.Length && i < 256; i++)
                pal.Entries[i] = Color.FromArgb(255, i, i, i);
            bmp.Palette = pal;
            return bmp;
        }

        public static bool IsColor(PixelFormat f) =>
            f == PixelFormat.Format24bppRgb || f == PixelFormat.Format32bppRgb ||
            f == PixelFormat.Format32bppArgb || f == PixelFormat.Format32bppPArgb;

        /// <summary>
        /// Returns <paramref name="src"/> if it is 24/32bpp or 8bpp indexed, otherwise a 32bpp ARGB copy
        /// (the caller disposes a copy).
        /// </summary>
        public static Bitmap Normalize(Bitmap src)
        {
            if (src == null) throw new ArgumentNullException(nameof(src));
            if (IsColor(src.PixelFormat) || src.PixelFormat == PixelFormat.Format8bppIndexed) return src;
            var copy = new Bitmap(src.Width, src.Height, PixelFormat.Format32bppArgb);
            using (var g = Graphics.FromImage(copy))
                g.DrawImage(src, new Rectangle(0, 0, src.Width, src.Height));
            return copy;
        }

        /// <summary>
        /// Reads the gray levels of an 8bpp indexed bitmap into a width*height array, going through
        /// its palette (so indices of a non-gray palette become the entries' luminance).
        /// </summary>
        public static unsafe byte[] ReadGray(Bitmap src)
        {
            int w = src.Width, h = src.Height;
            var lut = new byte[256];
            Color[] entries = src.Palette.Entries;
            for (int i = 0; i < 256; i++)
            {
                if (i >= entries.Length) { lut[i] = (byte)i; continue; }
                Color c = entries[i];
                lut[i] = c.R == c.G && c.G == c.B ? c.R : (byte)(0.2125 * c.R + 0.7154 * c.G + 0.0721 * c.B);
            }
            var result = new byte[w * h];
            BitmapData data = src.LockBits(new Rectangle(0, 0, w, h), ImageLockMode.ReadOnly, PixelFormat.Format8bppIndexed);
            try
            {
                for (int y = 0; y < h; y++)
                {
                    byte* s = (byte*)data.Scan0 + (long)y * data.Stride;
                    int o = y * w;
                    for (int x = 0; x < w; x++) result[o + x] = lut[s[x]];
                }
            }
            finally
            {
                src.UnlockBits(data);
            }
            return result;
        }

        /// <summary>Writes a width*height array of gray levels into a new 8bpp gray bitmap.</summary>
        public static unsafe Bitmap WriteGray(byte[] pixels, int w, int h)
        {
            Bitmap dst = CreateGrayscale(w, h);
            BitmapData data = dst.LockBits(new Rectangle(0, 0, w, h), ImageLockMode.WriteOnly, PixelFormat.Format8bppIndexed);
            try
            {
                for (int y = 0; y < h; y++)
                {
                    byte* d = (byte*)data.Scan0 + (long)y * data.Stride;
                    int o = y * w;
                    for (int x = 0; x < w; x++) d[x] = pixels[o + x];
                }
            }
            finally
            {
                dst.UnlockBits(data);
            }
            return dst;
        }
    }
}
