// Stand-in for AForge.Imaging.Filters.SobelEdgeDetector: Sobel gradient magnitude of a grayscale image.
using System;
using System.Drawing;
using System.Drawing.Imaging;

namespace AForge.Imaging.Filters
{
    /// <summary>
    /// Sobel edge detector. The result is an 8bpp gray bitmap with |Gx| + |Gy| (3x3 Sobel kernels)
    /// clamped to 255; the one-pixel border is 0.
    /// </summary>
    public class SobelEdgeDetector
    {
        /// <summary>
        /// Returns a new 8bpp gray bitmap of edge strengths. The source should be 8bpp grayscale;
        /// a colour source is first converted with the BT.709 grayscale filter.
        /// </summary>
        public Bitmap Apply(Bitmap image)
        {
            if (image == null) throw new ArgumentNullException(nameof(image));
            byte[] gray;
            if (image.PixelFormat == PixelFormat.Format8bppIndexed)
            {
                gray = ImageUtil.ReadGray(image);
            }
            else
            {
                using (Bitmap g = Grayscale.CommonAlgorithms.BT709.Apply(image))
                    gray = ImageUtil.ReadGray(g);
            }

            int w = image.Width, h = image.Height;
            var outPx = new byte[w * h];
            for (int y = 1; y < h - 1; y++)
            {
                int o = y * w;
                for (int x = 1; x < w - 1; x++)
                {
                    int i = o + x;
                    int tl = gray[i - w - 1], t = gray[i - w], tr = gray[i - w + 1];
                    int l = gray[i - 1], r = gray[i + 1];
                    int bl = gray[i + w - 1], b = gray[i + w], br = gray[i + w + 1];
                    int gx = (tr + 2 * r + br) - (tl + 2 * l + bl);
                    int gy = (bl + 2 * b + br) - (tl + 2 * t + tr);
                    int m = Math.Abs(gx) + Math.Abs(gy);
                    outPx[i] = m > 255 ? (byte)255 : (byte)m;
                }
            }
            return ImageUtil.WriteGray(outPx, w, h);
        }
    }
}
