/*
 * Finds the small rectangular boxes printed on a scanned OMR sheet image and reports their average
 * size plus the column X and row Y positions they line up on. Each public Find method runs its own
 * edge-detection pipeline and filters contour bounding boxes by size. Each box goes through
 * CombineRect and IsMaxRect to drop overlapped boxes, then a second IsMaxRect pass and Distinct
 * remove leftovers and duplicates. GetMinValue then clusters the surviving boxes' X and Y
 * coordinates. When no box survives, size falls back to 30×17 with empty lists, and any exception
 * gives the same defaults and shows a message box.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using Emgu.CV;
using AForge.Imaging.Filters;
using AForge.Imaging;
using Emgu.CV.Structure;
using Emgu.CV.CvEnum;
using System.Windows.Forms;
using OpenCvSharp.Extensions;
using OpenCvSharp;
using Size = System.Drawing.Size;
using Point = OpenCvSharp.Point;
using Mat = OpenCvSharp.Mat;

namespace CutImageUnits
{
  public class PicHelper
  {
    /// <summary>
    /// Uses AForge for grayscale, Sobel and level stretching, then Emgu CV for Canny and outer
    /// contours; boxes must be at least 25 wide and 20 high.
    /// </summary>
    public static void FindBundingBox(Bitmap bitmap, out Size size, out List<int> xList, out List<int> yList)
    {
        try
        {
            #region 备份用代码
            // img is only read for its width and height, which size the draw image below.
            Image<Bgr, byte> img = new Image<Bgr, byte>(bitmap);

            //转灰度图像
            Bitmap grayBitmap = bitmap.PixelFormat != System.Drawing.Imaging.PixelFormat.Format8bppIndexed ? Grayscale.CommonAlgorithms.BT709.Apply(bitmap) : bitmap; 

            //Sobel边缘检测
            Bitmap image2 = new SobelEdgeDetector().Apply(grayBitmap);
            // Only a bitmap created by the grayscale filter is disposed; when the input was
            // already 8bpp indexed, grayBitmap is the caller's bitmap and must stay alive.
            if (grayBitmap != bitmap) grayBitmap.Dispose();

            //调整亮度
            Bitmap sobel = image2;
            // LevelsLinear returns a new bitmap, so the Sobel result is kept in sobel to be
            // disposed right after.
            image2 = new LevelsLinear()
            {
                InRed = new AForge.IntRange(30, 230),
                InGreen = new AForge.IntRange(50, 240),
                InBlue = new AForge.IntRange(10, 210)
            }.Apply(image2);
            // After this only image2 is left from the AForge steps, and it is disposed at the end.
            sobel.Dispose();

            Image<Gray, byte> image3 = new Image<Gray, byte>(image2);
            
            // draw is an empty gray image of the input's size that FindContours receives as its
            // hierarchy output; nothing else reads it.
            Image<Gray, byte> draw = new Image<Gray, byte>(img.Width, img.Height);

            //Canny边缘检测
            CvInvoke.Canny(image3, image3, 120, 180);

            //寻找轮廓  
            Emgu.CV.Util.VectorOfVectorOfPoint contours = new Emgu.CV.Util.VectorOfVectorOfPoint();

            // RetrType.External keeps only outermost contours, so outlines nested inside another
            // outline are not returned here.
            CvInvoke.FindContours(image3, contours, draw, RetrType.External, ChainApproxMethod.ChainApproxSimple);

            List<Rectangle> rects = new List<Rectangle>();
            List<Rectangle> listRect = new List<Rectangle>();
            for (int i = 0; i < contours.Size; i++)
            {
                Rectangle rect = CvInvoke.BoundingRectangle(contours[i]);

                // Contours smaller than 25×20 are skipped as noise before any merging.
                if (rect.Height >= 20 && rect.Width >= 25)
                {
                    #region 并列框操作
                     //合并框 bitmap不支持多线程  采用单线程去做合并
                    CombineRect(rect, listRect, true);
                    listRect = IsMaxRect(rect, listRect);
                  #endregion
                }
            }
            // IsMaxRect compares a new box only with boxes already kept, so a second pass feeds
            // each survivor into an empty list to resolve overlaps the first pass left behind.
            for (int i = 0; i < listRect.Count; i++)
            {
                rects = IsMaxRect(listRect[i], rects);
            }

            // IsMaxRect can add the same rectangle once for each box it replaces, so duplicates
            // are removed before averaging.
            rects = rects.Distinct().ToList();
            xList = new List<int>();
            yList = new List<int>();

            // Convert.ToInt32 rounds halves to even, so widths 30 and 31 average 30.5 and give 30.
            // That size then sets the grouping distance in GetMinValue.
            if (rects.Count > 0)
            {
                //整张试卷中坐标框的平均宽度
                Size s = new Size(Convert.ToInt32(rects.Select(p => p.Size.Width).Average()), Convert.ToInt32(rects.Select(p => p.Size.Height).Average()));
                size = s;
              
                //水平线条坐标框对应的容错框坐标集合
                xList = GetMinValue(rects, s, true);

                //垂直坐标框对应的容错框集合
                yList = GetMinValue(rects, s, false);
            }
            else
            {
                // With no box found, a default 30×17 size is reported and both coordinate lists
                // stay empty.
                size = new Size(30, 17);
            }
            #endregion

            image2.Dispose();
            image3.Dispose();
            draw.Dispose();
            img.Dispose();
        }
        catch (Exception ex)
        {
            // On any exception the out values get the same defaults, so callers always receive a
            // size and non-null lists.
            size = new Size(30, 17);
            xList = new List<int>();
            yList = new List<int>();
            MessageBox.Show("识别组件出现错误请联系管理员！", "OMR识别");
        }
    }

    /// <summary>
    /// Adds rec to list unless a box already there covers it or is at least as large, and returns
    /// the same list instance after changing it in place. Boxes one pixel wide or high or smaller
    /// are ignored. Example: list holds (0,0,10,10) and rec is (5,5,20,20); they intersect, and
    /// rec's area 400 exceeds 100, so the old box is removed and rec added.
    /// </summary>
    private static List<Rectangle> IsMaxRect(Rectangle rec, List<Rectangle> list)
    {
        if (rec.Width > 1 && rec.Height > 1)
        {
            // Only boxes touching rec are compared; the array is a snapshot, so removing from list
            // inside the loop below does not disturb the iteration.
            Rectangle[] recs = list.Where(p => p.IntersectsWith(rec) || rec.Contains(p) || p.Contains(rec)).ToArray();
            if (recs.Length == 0)
            {
                list.Add(rec);
            }
            else
            {
                // rec is dropped when every overlapping box contains it or is at least as large;
                // otherwise it is added once per box it replaces.
                foreach (var item in recs)
                {
                    if (rec.Contains(item))
                    {
                        list.Remove(item);
                        list.Add(rec);
                    }
                    else if (!item.Contains(rec) && item.Width * item.Height < rec.Width * rec.Height)
                    {
                        list.Remove(item);
                        list.Add(rec);
                    }
                }
            }
        }
        return list;
    }

    /// <summary>
    /// Sorts the boxes by X (or Y) and groups coordinates that lie close together, returning the
    /// floor of each group's average. A box joins the current group when its coordinate is at most
    /// size minus 10 beyond the previous box's coordinate. Example with width 30: X values 100, 115,
    /// 200 give 100 and 115 in one group (115 − 100 ≤ 30 − 10), so the result is 107 and 200.
    /// </summary>
    private static List<int> GetMinValue(List<Rectangle> rects, Size size, bool IsX)
    {
        List<int> lst = new List<int>();
        List<int> lstY2 = new List<int>();
        // Starting at -100 only seeds the comparison: the first box always opens the first group.
        int BaseXOrY = -100;
        if (IsX)
        {
            rects = rects.OrderBy(p => p.X).ToList();
            foreach (var item in rects)
            {
                // The comparison is against the previous box, not the group's first box, so with
                // width 30 the chain 100, 115, 130 stays one group averaging 115 although its ends
                // are 30 apart.
                if (size.Width >= item.X - BaseXOrY)
                {
                    lstY2.Add(item.X);
                }
                else
                {
                    if (lstY2.Count > 0)
                    {
                        lst.Add(Convert.ToInt32(Math.Floor(lstY2.Average())));
                        lstY2.Clear();
                    }
                    lstY2.Add(item.X);
                }
                // The 10 pixels narrow the join distance to size minus 10.
                BaseXOrY = item.X - 10;
            }
            // The last open group is flushed after the loop; an empty rects gives an empty list.
            if (lstY2.Count > 0)
            {
                lst.Add(Convert.ToInt32(Math.Floor(lstY2.Average())));
                lstY2.Clear();
            }
        }
        else
        {
            rects = rects.OrderBy(p => p.Y).ToList();
            foreach (var item in rects)
            {
                // The Y pass mirrors the X pass with size.Height: a height of 17 joins Y values at
                // most 7 apart.
                if (size.Height >= item.Y - BaseXOrY)
                {
                    lstY2.Add(item.Y);
                }
                else
                {
                    if (lstY2.Count > 0)
                    {
                        lst.Add(Convert.ToInt32(Math.Floor(lstY2.Average())));
                        lstY2.Clear();
                    }
                    lstY2.Add(item.Y);
                }
                BaseXOrY = item.Y - 10;
            }

            if (lstY2.Count > 0)
            {
                lst.Add(Convert.ToInt32(Math.Floor(lstY2.Average())));
                lstY2.Clear();
            }
        }

        return lst;
    }

    /// <summary>
    /// 并列坐标框 
    /// </summary>
    /// <param name="rect"></param>
    /// <param name="list"></param>
    /// <param name="isCombine">横向容错框不需要进行合并</param>
    private static void CombineRect(Rectangle rect, List<Rectangle> list, bool isCombine)
    {
        //横线框
        if (rect.Width > 13)
        {
            // Only boxes at most 13 pixels wide are combined; wider ones leave list unchanged.
            return;
        }
      //竖线框使用较大的容错 能界定出横框上的样本点
      int flagWidth = 12;
        // Matches boxes whose height and top differ by less than 3 and whose X distance is below
        // 12 plus the width of the left-hand box. Example: rect (50,100,10,20) and listed
        // (30,101,12,20) differ by 0 in height and 1 in Y; the listed box is on the left, so the
        // limit is 12+12=24, and |30−50|=20 matches.
        List<Rectangle> lst = list.Where(p => Math.Abs(p.Height - rect.Height) < 3 && Math.Abs(p.Y - rect.Y) < 3 && Math.Abs(p.X - rect.X) < flagWidth + (p.X < rect.X ? p.Width : rect.Width)).ToList();

        if (lst.Count > 0)
        {

            foreach (var r in lst)
            {
                // Matched boxes are removed even when isCombine is false, and in that case neither
                // they nor rect are added back.
                list.Remove(r);
            }

            if (isCombine)
            {
                // Continuing the example, the union of (30,101,12,20) and (50,100,10,20) is
                // (30,100,30,21), added in place of the matched boxes.
                lst.Add(rect);
                int a = lst.Select(p => p.X).Min();
                int b = lst.Select(p => p.Y).Min();
                int c = lst.Select(p => p.X + p.Width).Max() - a;
                int d = lst.Select(p => p.Y + p.Height).Max() - b;
                list.Add(new Rectangle(a, b, c, d));
            }
        }
    }

    /// <summary>
    /// 使用OPENCV识别小题的容错框 
    /// </summary>
    /// <param name="bitmap"></param>
    /// <param name="size"></param>
    /// <param name="xList"></param>
    /// <param name="yList"></param>
    public static void FindBundingBoxByOpenCV(Bitmap bitmap, out Size size, out List<int> xList, out List<int> yList)
    {
        try
        {
            Mat map = BitmapConverter.ToMat(bitmap);//Bitmap转Mat
            Mat grayMat = new Mat();
            // BitmapConverter gives BGR, or one channel for an 8bpp scan.
            if (map.Channels() == 1) map.CopyTo(grayMat); else Cv2.CvtColor(map, grayMat, ColorConversionCodes.BGR2GRAY);
            // The threshold comes from the plain gray image, before blur and Canny replace its
            // pixels.
            double threshValue = GetThreshAdApt(ref grayMat);
            Cv2.Blur(grayMat, grayMat, new OpenCvSharp.Size(3, 3));
            Cv2.Canny(grayMat, grayMat, 10, 20, 3);

            // Canny leaves only 0 and 255, and BinaryInv sets pixels above threshValue to 0 and
            // the rest to 255, so edges turn black on white. If mean minus deviation is negative,
            // every pixel exceeds it and the whole image becomes 0.
            Cv2.Threshold(grayMat, grayMat, threshValue, 255, ThresholdTypes.BinaryInv);
            // OpenCvSharp.Size's double constructor truncates 1.6 to 1, giving a 3×1 kernel; four
            // iterations erode four times then dilate four times, clearing white horizontal runs
            // shorter than 9 pixels.
            Mat elementOne = Cv2.GetStructuringElement(MorphShapes.Rect, new OpenCvSharp.Size(3, 1.6), new OpenCvSharp.Point(-1, -1));
            Cv2.MorphologyEx(grayMat, grayMat, MorphTypes.Open, elementOne, iterations: 4);//矩形核 

            // The 1×7 opening then clears white vertical runs shorter than 7 pixels.
            Mat element = Cv2.GetStructuringElement(MorphShapes.Rect, new OpenCvSharp.Size(1, 7), new OpenCvSharp.Point(-1, -1));
            Cv2.MorphologyEx(grayMat, grayMat, MorphTypes.Open, element);

            HierarchyIndex[] hierarchyIndexes;
            Point[][] pointArry;
            // Tree mode returns the full nesting, with one hierarchy entry per contour, matching
            // pointArry index for index.
            Cv2.FindContours(grayMat, out pointArry, out hierarchyIndexes, RetrievalModes.Tree, ContourApproximationModes.ApproxSimple);
            List<Rectangle> rects = new List<Rectangle>();
            List<Rectangle> listRect = new List<Rectangle>();

            for (int i = 0; i < hierarchyIndexes.Length; i++)
            {
                Rectangle rect = RectCVToRectangle(Cv2.BoundingRect(pointArry[i]));

                // This path accepts boxes from 10 pixels high, lower than the 20 used by
                // FindBundingBox.
                if (rect.Height >= 10 && rect.Width >= 25)
                {
                    // Only contours whose parent is the contour at index 0 are kept, that is
                    // shapes lying directly inside it.
                    if (hierarchyIndexes[i].Parent.Equals(0))
                    {
                        #region 并列框操作
                        //合并框 bitmap不支持多线程  采用单线程去做合并
                        CombineRect(rect, listRect, true);
                        listRect = IsMaxRect(rect, listRect);
                        #endregion
                    }
                }
            }
            for (int i = 0; i < listRect.Count; i++)
            {
                rects = IsMaxRect(listRect[i], rects);
            }

            // Duplicates come from IsMaxRect adding one rectangle once per replaced box.
            rects = rects.Distinct().ToList();
            xList = new List<int>();
            yList = new List<int>();

            if (rects.Count > 0)
            {
                //整张试卷中坐标框的平均宽度
                Size s = new Size(Convert.ToInt32(rects.Select(p => p.Size.Width).Average()), Convert.ToInt32(rects.Select(p => p.Size.Height).Average()));
                size = s;

                //水平线条坐标框对应的容错框坐标集合
                xList = GetMinValue(rects, s, true);

                //垂直坐标框对应的容错框集合
                yList = GetMinValue(rects, s, false);
            }
            else
            {
                size = new Size(30, 17);
            }

            if (grayMat != null) grayMat.Dispose();
            if (map != null) map.Dispose();
            elementOne.Dispose();
            element.Dispose();
        }
        catch (Exception ex)
        {
            size = new Size(30, 17);
               xList = new List<int>();
            yList = new List<int>();
            MessageBox.Show("识别组件出现错误请联系管理员！", "OMR识别");
        }
    }

    /// <summary>
    /// Same pipeline as FindBundingBoxByOpenCV, plus one extra box built from the contours that
    /// span neither the full image width nor height.
    /// </summary>
    public static void FindBundingBoxByOpenCVMissExam(Bitmap bitmap, out Size size, out List<int> xList, out List<int> yList)
    {
      try
      {
        Mat map = BitmapConverter.ToMat(bitmap);//Bitmap转Mat
        Mat grayMat = new Mat();
        if (map.Channels() == 1) map.CopyTo(grayMat); else Cv2.CvtColor(map, grayMat, ColorConversionCodes.BGR2GRAY);
        double threshValue = GetThreshAdApt(ref grayMat);
        Cv2.Blur(grayMat, grayMat, new OpenCvSharp.Size(3, 3));
        Cv2.Canny(grayMat, grayMat, 10, 20, 3);
        Cv2.Threshold(grayMat, grayMat, threshValue, 255, ThresholdTypes.BinaryInv);
        Mat elementOne = Cv2.GetStructuringElement(MorphShapes.Rect, new OpenCvSharp.Size(3, 1.6), new OpenCvSharp.Point(-1, -1));
        Cv2.MorphologyEx(grayMat, grayMat, MorphTypes.Open, elementOne, iterations: 4);//矩形核 

        Mat element = Cv2.GetStructuringElement(MorphShapes.Rect, new OpenCvSharp.Size(1, 7), new OpenCvSharp.Point(-1, -1));
        Cv2.MorphologyEx(grayMat, grayMat, MorphTypes.Open, element);

        HierarchyIndex[] hierarchyIndexes;
        Point[][] pointArry;
        Cv2.FindContours(grayMat, out pointArry, out hierarchyIndexes, RetrievalModes.Tree, ContourApproximationModes.ApproxSimple);
        List<Rectangle> rects = new List<Rectangle>();
        List<Rectangle> listRect = new List<Rectangle>();
        List<Rectangle> listRect2 = new List<Rectangle>();
        // listRect2 is filled for every contour, including those the size and parent checks
        // reject.
        for (int i = 0; i < hierarchyIndexes.Length; i++)
        {
          Rectangle rect = RectCVToRectangle(Cv2.BoundingRect(pointArry[i]));

          if (rect.Height >= 10 && rect.Width >= 25)
          {
            if (hierarchyIndexes[i].Parent.Equals(0))
            {
              #region 并列框操作

              //合并框 bitmap不支持多线程  采用单线程去做合并
              CombineRect(rect, listRect, true);
              listRect = IsMaxRect(rect, listRect);
              #endregion
            }
          }
            // Collects every contour except those spanning the full image width or height. These
            // are all merged into one extra box below, added after the boxes have been reduced so
            // that it does not swallow them.
            if (rect.Width != map.Width && rect.Height != map.Height)
            {
                listRect2.Add(rect);
            }
          
        }
        for (int i = 0; i < listRect.Count; i++)
        {
          rects = IsMaxRect(listRect[i], rects);
        }
        //理科数学最后一列frame
        if (listRect2.Count > 0)
        {
          // The merged box is added after the IsMaxRect pass, so it is never compared with the
          // others and can overlap them.
          Rectangle recNew = MergeRect(listRect2);
          rects.Add(recNew);
        }

        rects = rects.Distinct().ToList();
        xList = new List<int>();
        yList = new List<int>();

        if (rects.Count > 0)
        {
          //整张试卷中坐标框的平均宽度
          Size s = new Size(Convert.ToInt32(rects.Select(p => p.Size.Width).Average()), Convert.ToInt32(rects.Select(p => p.Size.Height).Average()));
          // The merged box counts in the average and brings its own X and Y into the clusters;
          // since it encloses every collected contour, it can raise the average size and with it
          // the grouping distance.
          size = s;

          //水平线条坐标框对应的容错框坐标集合
          xList = GetMinValue(rects, s, true);

          //垂直坐标框对应的容错框集合
          yList = GetMinValue(rects, s, false);
        }
        else
        {
          size = new Size(30, 17);
        }

        if (grayMat != null) grayMat.Dispose();
        if (map != null) map.Dispose();
        elementOne.Dispose();
        element.Dispose();
      }
      catch (Exception ex)
      {
        size = new Size(30, 17);
        xList = new List<int>();
        yList = new List<int>();
        MessageBox.Show("识别组件出现错误请联系管理员！", "OMR识别");
      }
    }

      /// <summary>
      /// 合并多个矩形
      /// </summary>
      /// <param name="lstRects"></param>
      /// <returns>合并后的矩形</returns>
      public static Rectangle MergeRect(List<Rectangle> lstRects)
      {
          // Builds the smallest rectangle enclosing all inputs: (10,10,5,5) and (20,0,5,5) give
          // (10,0,15,15). An empty list makes Min throw InvalidOperationException, so the caller
          // checks the count first.
          Rectangle rectOut = new Rectangle();

          int nLeft = lstRects.Min(it => it.X);
          int nTop = lstRects.Min(it => it.Y);
          int nRight = lstRects.Max(it => it.X + it.Width);
          int nBottom = lstRects.Max(it => it.Y + it.Height);

          rectOut.X = nLeft;
          rectOut.Y = nTop;
          rectOut.Width = nRight - nLeft;
          rectOut.Height = nBottom - nTop;
          return rectOut;
      }

     // <summary>
     // 将Rect转为Rectangle
     // </summary>
     // <param name="rect"></param>
     // <returns></returns>
    public static Rectangle RectCVToRectangle(OpenCvSharp.Rect rect)
    {
      return new Rectangle(rect.X, rect.Y, rect.Width, rect.Height);
    }

    /// <summary>
    /// Returns the first channel's mean minus its standard deviation; for the one-channel gray Mat
    /// passed here, mean 200 and deviation 30 give 170.
    /// </summary>
    private static double GetThreshAdApt(ref Mat imageProcess)
    {
      Scalar meanValue = imageProcess.Mean();
      Scalar mean;
      Scalar std;
      Cv2.MeanStdDev(imageProcess, out mean, out std);
      return mean.Val0 - std.Val0;
    }
  }
}
