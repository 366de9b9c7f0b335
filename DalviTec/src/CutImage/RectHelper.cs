/*
 * Geometry helpers for the template editor. They normalise a dragged rectangle, find a rectangle's
 * key in a string-keyed dictionary, turn group and option models into offset rectangles, and copy
 * a bitmap region into a new bitmap. All members are static and share no state.
 */
using DalviTec.Models;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace CutImage
{
    /// <summary>
    /// 选中矩形上的控制点
    /// </summary>
    public enum SizeGrip
    {
        None = 0,
        Top,
        Bottom,
        Left,
        Right,
        TopLeft,
        TopRight,
        BottomLeft,
        BottomRight,
        All
    }

    public class myLine
    {
        public Point p0 { get; set; }
        public Point p1 { get; set; }
    }

    public class RectHelper
    {
        /// <summary>
        /// 任意方向拖出的矩形转为正常矩形
        /// </summary>
        public static Rectangle ImageBoundsToRect(Rectangle bounds)
        {
            // A drag toward the upper left has a negative size: X=100, Y=50, Width=-30, Height=-20
            // becomes X=70, Y=30, Width=30, Height=20.
            return Rectangle.FromLTRB(System.Math.Min(bounds.Left, bounds.Right), System.Math.Min(bounds.Top, bounds.Bottom),
                System.Math.Max(bounds.Left, bounds.Right), System.Math.Max(bounds.Top, bounds.Bottom));
        }

        /// <summary>
        /// 与 rect 相等的项的键，没有时为 ""
        /// </summary>
        public static string getKey(Dictionary<string, Rectangle> dic, Rectangle rect)
        {
            // No match yields a default pair whose Key is null, hence ""; among several equal
            // rectangles the first in enumeration order wins.
            return dic.FirstOrDefault(n => n.Value.Equals(rect)).Key ?? "";
        }

        public static bool isAdded(Dictionary<string, Rectangle> dic, string key)
        {
            return dic.ContainsKey(key);
        }

        public static Rectangle GetRectByModels(tbObjectiveGrp grp, Point offset)
        {
            return new Rectangle(grp.X + offset.X, grp.Y + offset.Y, grp.Width, grp.Height);
        }

        /// <summary>
        /// 选项的 X、Y 相对于题组
        /// </summary>
        public static Rectangle GetRectByModels(tbObjectiveGrp grp, tbOption option, Point offset)
        {
            // Example: grp.X=100, option.X=20 and offset.X=5 put the option at X=125.
            return new Rectangle(grp.X + option.X + offset.X, grp.Y + option.Y + offset.Y, option.Width, option.Height);
        }

        public static Bitmap Cut(Bitmap bitmap, Rectangle rect)
        {
            // The new bitmap belongs to the caller, and the source bitmap is left undisposed.
            Bitmap image = new Bitmap(rect.Width, rect.Height);
            using (Graphics g = Graphics.FromImage(image))
            {
                g.DrawImage(bitmap, new Rectangle(0, 0, rect.Width, rect.Height), rect, GraphicsUnit.Pixel);
            }
            return image;
        }
    }
}
