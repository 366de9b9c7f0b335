// Stand-in for Emgu.CV.CvInvoke (Canny, FindContours, BoundingRectangle): each call hands the work
// to the matching OpenCvSharp.Cv2 function.
using System;
using System.Linq;
using Emgu.CV.CvEnum;
using Emgu.CV.Util;
using OpenCvSharp;
using Rectangle = System.Drawing.Rectangle;
using DPoint = System.Drawing.Point;

namespace Emgu.CV
{
    /// <summary>OpenCV functions.</summary>
    public static class CvInvoke
    {
        /// <summary>
        /// Canny edge detection of an 8-bit image into an 8-bit one-channel image
        /// (<paramref name="image"/> and <paramref name="edges"/> may be the same image).
        /// </summary>
        public static void Canny(IInputArray image, IOutputArray edges, double threshold1, double threshold2,
            int apertureSize = 3, bool l2Gradient = false)
        {
            Mat src = InputMat(image, nameof(image));
            using (var result = new Mat())
            {
                Cv2.Canny(src, result, threshold1, threshold2, apertureSize, l2Gradient);
                StoreOutput(edges, result, nameof(edges));
            }
        }

        /// <summary>
        /// Finds the contours of the non-zero pixels of an 8-bit one-channel image and stores them in
        /// <paramref name="contours"/> (a VectorOfVectorOfPoint). OpenCV's hierarchy (next, previous,
        /// first child, parent per contour) is a 1xN 4-channel int array; it cannot be held by an
        /// Image of another type, so an Image (or null) given as <paramref name="hierarchy"/> is left unchanged.
        /// </summary>
        public static void FindContours(IInputOutputArray image, IOutputArray contours, IOutputArray hierarchy,
            RetrType mode, ChainApproxMethod method, DPoint offset = default(DPoint))
        {
            Mat src = InputMat(image, nameof(image));
            if (!(contours is VectorOfVectorOfPoint target))
                throw new ArgumentException("contours must be a VectorOfVectorOfPoint.", nameof(contours));
            if (method == ChainApproxMethod.ChainCode || method == ChainApproxMethod.LinkRuns)
                throw new NotSupportedException("Approximation method " + method + " is not supported.");

            Cv2.FindContours(src, out OpenCvSharp.Point[][] found, out HierarchyIndex[] _,
                (RetrievalModes)(int)mode, (ContourApproximationModes)(int)method,
                new OpenCvSharp.Point(offset.X, offset.Y));

            target.Clear();
            target.Push(found.Select(c => c.Select(p => new DPoint(p.X, p.Y)).ToArray()).ToArray());
        }

        /// <summary>
        /// Up-right bounding rectangle of a point set (VectorOfPoint) or of the non-zero pixels of
        /// a one-channel image.
        /// </summary>
        public static Rectangle BoundingRectangle(IInputArray points)
        {
            Rect r;
            if (points is VectorOfPoint vp)
            {
                if (vp.Size == 0) return Rectangle.Empty;
                r = Cv2.BoundingRect(vp.ToArray().Select(p => new OpenCvSharp.Point(p.X, p.Y)));
            }
            else
            {
                r = Cv2.BoundingRect(InputMat(points, nameof(points)));
            }
            return new Rectangle(r.X, r.Y, r.Width, r.Height);
        }

        private static Mat InputMat(IInputArray arr, string name)
        {
            if (arr == null) throw new ArgumentNullException(name);
            if (arr is IMatHolder h) return h.Mat;
            throw new NotSupportedException(name + " of type " + arr.GetType().Name + " is not supported here.");
        }

        private static void StoreOutput(IOutputArray arr, Mat result, string name)
        {
            if (arr == null) throw new ArgumentNullException(name);
            if (arr is IMatHolder h) { h.Assign(result); return; }
            throw new NotSupportedException(name + " of type " + arr.GetType().Name + " is not supported here.");
        }
    }
}
