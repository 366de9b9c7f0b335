// Stand-in for Emgu.CV.Image<TColor, TDepth>: an image whose pixels live in an OpenCvSharp.Mat
// (Gray = 1 channel, Bgr = 3 channels; TDepth byte = 8-bit unsigned, also sbyte/short/ushort/int/float/double).
using System;
using System.Drawing;
using OpenCvSharp;
using OpenCvSharp.Extensions;

namespace Emgu.CV
{
    /// <summary>An image with colour type <typeparamref name="TColor"/> and channel depth <typeparamref name="TDepth"/>.</summary>
    public class Image<TColor, TDepth> : IInputOutputArray, IMatHolder, IDisposable
        where TColor : struct, IColor
        where TDepth : new()
    {
        private Mat _mat;

        /// <summary>Creates an image holding the pixels of <paramref name="bitmap"/>, converted to this image's colour and depth.</summary>
        public Image(Bitmap bitmap)
        {
            if (bitmap == null) throw new ArgumentNullException(nameof(bitmap));
            Mat m = BitmapConverter.ToMat(bitmap); // CV_8UC1 (8bpp indexed) or CV_8UC3 (BGR)
            try
            {
                _mat = ConvertToOwnType(m);
            }
            finally
            {
                if (!ReferenceEquals(_mat, m)) m.Dispose();
            }
        }

        /// <summary>Creates a black (all zero) image of the given size.</summary>
        public Image(int width, int height)
        {
            if (width <= 0) throw new ArgumentOutOfRangeException(nameof(width));
            if (height <= 0) throw new ArgumentOutOfRangeException(nameof(height));
            _mat = new Mat(height, width, CvType, Scalar.All(0));
        }

        /// <summary>Width in pixels.</summary>
        public int Width => Mat.Width;

        /// <summary>Height in pixels.</summary>
        public int Height => Mat.Height;

        /// <summary>Number of channels of <typeparamref name="TColor"/>.</summary>
        public int NumberOfChannels => Channels;

        Mat IMatHolder.Mat => Mat;

        void IMatHolder.Assign(Mat result) => Assign(result);

        /// <summary>The OpenCvSharp Mat that holds the pixels.</summary>
        internal Mat Mat
        {
            get
            {
                if (_mat == null) throw new ObjectDisposedException(GetType().Name);
                return _mat;
            }
        }

        /// <summary>Puts <paramref name="result"/> into this image (the result must have this image's type).</summary>
        internal void Assign(Mat result)
        {
            if (result.Type() != CvType)
                throw new ArgumentException("Result of type " + result.Type() + " cannot be stored in an image of type " + CvType + ".");
            result.CopyTo(Mat);
        }

        /// <summary>Releases the pixel memory.</summary>
        public void Dispose()
        {
            _mat?.Dispose();
            _mat = null;
            GC.SuppressFinalize(this);
        }

        private static int Channels => new TColor().Dimension;

        private static MatType CvType
        {
            get
            {
                int depth;
                Type t = typeof(TDepth);
                if (t == typeof(byte)) depth = MatType.CV_8U;
                else if (t == typeof(sbyte)) depth = MatType.CV_8S;
                else if (t == typeof(ushort)) depth = MatType.CV_16U;
                else if (t == typeof(short)) depth = MatType.CV_16S;
                else if (t == typeof(int)) depth = MatType.CV_32S;
                else if (t == typeof(float)) depth = MatType.CV_32F;
                else if (t == typeof(double)) depth = MatType.CV_64F;
                else throw new NotSupportedException("Depth type " + t + " is not supported.");
                return MatType.FromInt32(depth + ((Channels - 1) << 3));
            }
        }

        // Converts an 8-bit Mat with 1 or 3 (BGR) channels to this image's colour and depth.
        private static Mat ConvertToOwnType(Mat m)
        {
            int want = Channels;
            Mat colour = m;
            if (m.Channels() != want)
            {
                colour = new Mat();
                if (m.Channels() == 1 && want == 3) Cv2.CvtColor(m, colour, ColorConversionCodes.GRAY2BGR);
                else if (m.Channels() == 3 && want == 1) Cv2.CvtColor(m, colour, ColorConversionCodes.BGR2GRAY);
                else throw new NotSupportedException("Cannot convert " + m.Channels() + " channels to " + want + ".");
            }
            MatType type = CvType;
            if (colour.Type() == type) return colour;
            var converted = new Mat();
            colour.ConvertTo(converted, type);
            if (!ReferenceEquals(colour, m)) colour.Dispose();
            return converted;
        }
    }
}
