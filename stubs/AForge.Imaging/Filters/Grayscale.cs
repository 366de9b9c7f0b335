// Stand-in for AForge.Imaging.Filters.Grayscale: weighted sum of R, G, B into an 8bpp gray bitmap.
using System;
using System.Drawing;
using System.Drawing.Imaging;

namespace AForge.Imaging.Filters
{
    /// <summary>Colour to grayscale conversion gray = cr*R + cg*G + cb*B (result is 8bpp indexed with a gray palette).</summary>
    public class Grayscale
    {
        /// <summary>Common coefficient sets.</summary>
        public static class CommonAlgorithms
        {
            /// <summary>ITU-R BT.709: 0.2125 R + 0.7154 G + 0.0721 B.</summary>
            public static readonly Grayscale BT709 = new Grayscale(0.2125, 0.7154, 0.0721);

            /// <summary>R-Y: 0.5 R + 0.419 G + 0.081 B.</summary>
            public static readonly Grayscale RMY = new Grayscale(0.5000, 0.4190, 0.0810);

            /// <summary>Y (BT.601 luma): 0.299 R + 0.587 G + 0.114 B.</summary>
            public static readonly Grayscale Y = new Grayscale(0.2990, 0.5870, 0.1140);
        }

        public Grayscale(double cr, double cg, double cb)
        {
            RedCoefficient = cr;
            GreenCoefficient = cg;
            BlueCoefficient = cb;
        }

        public double RedCoefficient { get; }
        public double GreenCoefficient { get; }
        public double BlueCoefficient { get; }

        /// <summary>
        /// Returns a new 8bpp gray bitmap. A 24/32bpp source is weighted per pixel (alpha ignored);
        /// an 8bpp indexed source is returned as a gray copy; other formats are first redrawn as 32bpp.
        /// </summary>
        public unsafe Bitmap Apply(Bitmap image)
        {
            Bitmap src = ImageUtil.Normalize(image);
            try
            {
                int w = src.Width, h = src.Height;
                if (src.PixelFormat == PixelFormat.Format8bppIndexed)
                    return ImageUtil.WriteGray(ImageUtil.ReadGray(src), w, h);

                int bpp = src.PixelFormat == PixelFormat.Format24bppRgb ? 3 : 4;
                Bitmap dst = ImageUtil.CreateGrayscale(w, h);
                BitmapData sd = src.LockBits(new Rectangle(0, 0, w, h), ImageLockMode.ReadOnly, src.PixelFormat);
                BitmapData dd = dst.LockBits(new Rectangle(0, 0, w, h), ImageLockMode.WriteOnly, PixelFormat.Format8bppIndexed);
                try
                {
                    double cr = RedCoefficient, cg = GreenCoefficient, cb = BlueCoefficient;
                    for (int y = 0; y < h; y++)
                    {
                        byte* s = (byte*)sd.Scan0 + (long)y * sd.Stride; // B, G, R(, A)
                        byte* d = (byte*)dd.Scan0 + (long)y * dd.Stride;
                        for (int x = 0; x < w; x++, s += bpp)
                        {
                            double v = cr * s[2] + cg * s[1] + cb * s[0];
                            d[x] = v >= 255 ? (byte)255 : v <= 0 ? (byte)0 : (byte)v;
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
    }
}
