// Stand-in for AForge.Imaging.Filters.LevelsLinear: linear stretch of input level ranges to 0..255.
using System;
using System.Drawing;
using System.Drawing.Imaging;

namespace AForge.Imaging.Filters
{
    /// <summary>
    /// Maps each channel's input range [Min, Max] linearly onto [0, 255]; values below Min become 0,
    /// values above Max become 255.
    /// </summary>
    public class LevelsLinear
    {
        public IntRange InRed { get; set; } = new IntRange(0, 255);
        public IntRange InGreen { get; set; } = new IntRange(0, 255);
        public IntRange InBlue { get; set; } = new IntRange(0, 255);

        /// <summary>
        /// Range used for 8bpp gray images. It is InGreen (green carries most of the luminance);
        /// setting InGray sets InGreen.
        /// </summary>
        public IntRange InGray
        {
            get => InGreen;
            set => InGreen = value;
        }

        /// <summary>
        /// Returns a new bitmap of the same pixel format. 8bpp indexed images use <see cref="InGray"/>
        /// (= InGreen) and get a gray palette; 24/32bpp images map R, G, B with their own ranges and
        /// keep alpha. Other formats are first redrawn as 32bpp ARGB.
        /// </summary>
        public unsafe Bitmap Apply(Bitmap image)
        {
            Bitmap src = ImageUtil.Normalize(image);
            try
            {
                int w = src.Width, h = src.Height;
                if (src.PixelFormat == PixelFormat.Format8bppIndexed)
                {
                    byte[] px = ImageUtil.ReadGray(src);
                    byte[] map = Table(InGray);
                    for (int i = 0; i < px.Length; i++) px[i] = map[px[i]];
                    return ImageUtil.WriteGray(px, w, h);
                }

                byte[] mr = Table(InRed), mg = Table(InGreen), mb = Table(InBlue);
                PixelFormat fmt = src.PixelFormat;
                int bpp = fmt == PixelFormat.Format24bppRgb ? 3 : 4;
                var dst = new Bitmap(w, h, fmt);
                BitmapData sd = src.LockBits(new Rectangle(0, 0, w, h), ImageLockMode.ReadOnly, fmt);
                BitmapData dd = dst.LockBits(new Rectangle(0, 0, w, h), ImageLockMode.WriteOnly, fmt);
                try
                {
                    for (int y = 0; y < h; y++)
                    {
                        byte* s = (byte*)sd.Scan0 + (long)y * sd.Stride; // B, G, R(, A)
                        byte* d = (byte*)dd.Scan0 + (long)y * dd.Stride;
                        for (int x = 0; x < w; x++, s += bpp, d += bpp)
                        {
                            d[0] = mb[s[0]];
                            d[1] = mg[s[1]];
                            d[2] = mr[s[2]];
                            if (bpp == 4) d[3] = s[3];
                        }
                    }
                }
                finally
                {
                    src.UnlockBits(sd);
                    dst.UnlockBits(dd);
                }
                return dst;
            }
            finally
            {
                if (!ReferenceEquals(src, image)) src.Dispose();
            }
        }

        // Look-up table for one channel: [min, max] -> [0, 255], clamped outside.
        private static byte[] Table(IntRange range)
        {
            var map = new byte[256];
            int min = Math.Max(0, Math.Min(255, range.Min));
            int max = Math.Max(0, Math.Min(255, range.Max));
            for (int v = 0; v < 256; v++)
            {
                if (max <= min) map[v] = v < min ? (byte)0 : (byte)255;
                else if (v <= min) map[v] = 0;
                else if (v >= max) map[v] = 255;
                else map[v] = (byte)Math.Round((v - min) * 255.0 / (max - min));
            }
            return map;
        }
    }
}
