// Stand-in for Emgu.CV.Util.VectorOfPoint and Emgu.CV.Util.VectorOfVectorOfPoint
// (point lists and lists of point lists, as produced by CvInvoke.FindContours), kept in managed memory.
using System;
using System.Collections.Generic;
using System.Drawing;

namespace Emgu.CV.Util
{
    /// <summary>A list of points (one contour).</summary>
    public class VectorOfPoint : IInputOutputArray, IDisposable
    {
        private readonly List<Point> _points = new List<Point>();

        public VectorOfPoint() { }

        public VectorOfPoint(Point[] points) { Push(points); }

        /// <summary>Number of points.</summary>
        public int Size => _points.Count;

        public Point this[int index] => _points[index];

        public void Push(Point[] points)
        {
            if (points == null) throw new ArgumentNullException(nameof(points));
            _points.AddRange(points);
        }

        public void Clear() => _points.Clear();

        public Point[] ToArray() => _points.ToArray();

        public void Dispose() => _points.Clear();
    }

    /// <summary>A list of point lists (several contours).</summary>
    public class VectorOfVectorOfPoint : IInputOutputArray, IDisposable
    {
        private readonly List<Point[]> _items = new List<Point[]>();

        public VectorOfVectorOfPoint() { }

        public VectorOfVectorOfPoint(Point[][] values)
        {
            if (values == null) throw new ArgumentNullException(nameof(values));
            foreach (var v in values) _items.Add((Point[])v.Clone());
        }

        /// <summary>Number of point lists.</summary>
        public int Size => _items.Count;

        /// <summary>A copy of the point list at <paramref name="index"/>.</summary>
        public VectorOfPoint this[int index] => new VectorOfPoint(_items[index]);

        public void Push(VectorOfPoint value)
        {
            if (value == null) throw new ArgumentNullException(nameof(value));
            _items.Add(value.ToArray());
        }

        public void Push(Point[][] values)
        {
            if (values == null) throw new ArgumentNullException(nameof(values));
            foreach (var v in values) _items.Add((Point[])v.Clone());
        }

        public void Clear() => _items.Clear();

        public Point[][] ToArrayOfArray()
        {
            var result = new Point[_items.Count][];
            for (int i = 0; i < result.Length; i++) result[i] = (Point[])_items[i].Clone();
            return result;
        }

        public void Dispose() => _items.Clear();
    }
}
