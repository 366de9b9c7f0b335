/*
 * Image helpers built on GDI+ and OpenCvSharp. They shrink an image into a fixed box and save it
 * with a chosen encoder quality, rotate a bitmap onto a canvas large enough to hold the result,
 * test whether a file can be opened exclusively, and load a grayscale Mat. ReadPaperImg uses IsUrl
 * to choose between reading from disk and downloading through GetByteByNetFile, which uses
 * HttpHelper and decodes the bytes in memory.
 */
using OpenCvSharp;
using System;
using System.Drawing.Drawing2D;
using System.IO;
using System.Net.NetworkInformation;
using System.Text.RegularExpressions;

namespace DalviTec
{
    public class ImageImp
    {
        /// <summary>
        /// Fits sFile into a dWidth×dHeight box, keeping its aspect ratio, centres it on a
        /// WhiteSmoke background and writes dFile. flag becomes the encoder Quality value. The
        /// method returns false only when saving fails; errors from loading the source image are
        /// thrown, because that step is outside the try.
        /// </summary>
        public static bool GetPicThumbnail(string sFile, string dFile, int dHeight, int dWidth, int flag)
        {
            System.Drawing.Image oSourceImage = System.Drawing.Image.FromFile(sFile);
            System.Drawing.Imaging.ImageFormat fmtImageFormat = oSourceImage.RawFormat;

            int sW = 0, sH = 0;
            System.Drawing.Size tem_size = new System.Drawing.Size(oSourceImage.Width, oSourceImage.Height);
            // Only shrinks: an image that already fits inside the box is drawn at its own size,
            // not enlarged.
            if (tem_size.Height > dHeight || tem_size.Width > dWidth)
            {
                // Compares aspect ratios by cross-multiplying, with no division. For 800×600 into
                // 200×200, 800*200=160000 > 600*200=120000, so the width is bound: sW=200 and
                // sH=200*600/800=150. The division truncates.
                if ((tem_size.Width * dHeight) > (tem_size.Height * dWidth))
                {
                    sW = dWidth;
                    sH = (dWidth * tem_size.Height) / tem_size.Width;
                }
                else
                {
                    sH = dHeight;
                    sW = (tem_size.Width * dHeight) / tem_size.Height;
                }
            }
            else
            {
                sW = tem_size.Width;
                sH = tem_size.Height;
            }
            // The canvas is always the full box size, so a smaller result is padded rather than
            // cropped.
            System.Drawing.Bitmap oBitmap = new System.Drawing.Bitmap(dWidth, dHeight);
            System.Drawing.Graphics oGraphic = System.Drawing.Graphics.FromImage(oBitmap);
            oGraphic.Clear(System.Drawing.Color.WhiteSmoke);
            oGraphic.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
            oGraphic.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
            oGraphic.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;


            // Continuing the example, the offset is ((200-200)/2, (200-150)/2) = (0, 25), which
            // leaves 25-pixel background bands above and below.
            System.Drawing.Rectangle oRectangle = new System.Drawing.Rectangle((dWidth - sW) / 2, (dHeight - sH) / 2, sW, sH);

            oGraphic.DrawImage(oSourceImage, oRectangle, 0, 0, oSourceImage.Width, oSourceImage.Height, System.Drawing.GraphicsUnit.Pixel);

            oGraphic.Dispose();

            System.Drawing.Imaging.EncoderParameters oEncoderParameters = new System.Drawing.Imaging.EncoderParameters();
            long[] quality = new long[1];
            quality[0] = flag;

            System.Drawing.Imaging.EncoderParameter oEncoderParameter = new System.Drawing.Imaging.EncoderParameter(System.Drawing.Imaging.Encoder.Quality, quality);
            oEncoderParameters.Param[0] = oEncoderParameter;

            try
            {
                System.Drawing.Imaging.ImageCodecInfo[] arrayICI = System.Drawing.Imaging.ImageCodecInfo.GetImageEncoders();
                System.Drawing.Imaging.ImageCodecInfo oImageCodecInfo = null;
                for (int x = 0; x < arrayICI.Length; x++)
                {
                    // Looks for the encoder whose FormatDescription is "JPEG". When it is found,
                    // the output is JPEG whatever extension dFile has. When it is not found, the
                    // source's own format is used and the quality setting is dropped.
                    if (arrayICI[x].FormatDescription.Equals("JPEG"))
                    {
                        oImageCodecInfo = arrayICI[x];
                        break;
                    }
                }
                if (oImageCodecInfo != null)
                {
                    oBitmap.Save(dFile, oImageCodecInfo, oEncoderParameters);

                    oSourceImage.Dispose();
                    oBitmap.Dispose();
                }
                else
                {
                    oBitmap.Save(dFile, fmtImageFormat);

                    oSourceImage.Dispose();
                    oBitmap.Dispose();
                }
                return true;
            }
            catch
            {
                return false;

            }
            finally
            {
                oSourceImage.Dispose();
                oBitmap.Dispose();

            }
        }

        /// <summary>
        /// Returns a new bitmap holding b rotated by angle degrees about its centre. The caller
        /// owns both bitmaps, and canvas areas outside the rotated image keep the new bitmap's
        /// initial pixels.
        /// </summary>
        public static System.Drawing.Bitmap rotateImage(System.Drawing.Bitmap b, float angle)
        {

            //put the rotation angle into the correct range (0-360)
            angle = angle % 360;
            //torads (double, radians)
            double r = angle * System.Math.PI / 180;

            //calculate output image size;
            double cosr = System.Math.Cos(r);
            double sinr = System.Math.Sin(r);
            // The canvas is the bounding box of the rotated rectangle. For a 100×50 image at 90°,
            // cos≈0 and sin=1, which gives a width of max(|0-50|,|0+50|)=50 and a height of
            // max(|100-0|,|100+0|)=100. A negative angle keeps its sign after %, and Abs handles
            // it. The (int) cast truncates fractions.
            int snewwidth = (int)System.Math.Max(System.Math.Abs( b.Width * cosr - b.Height * sinr ), System.Math.Abs( b.Width * cosr + b.Height * sinr ));
            int snewheight = (int)System.Math.Max(System.Math.Abs( b.Width * sinr - b.Height * cosr ), System.Math.Abs( b.Width * sinr + b.Height * cosr ));

            System.Drawing.Bitmap returnBitmap = new System.Drawing.Bitmap(snewwidth, snewheight);

            System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(returnBitmap);
            g.InterpolationMode = InterpolationMode.Bilinear;//双线性
            g.SmoothingMode = SmoothingMode.HighQuality;

            //offset for placing the resized image into the middle of the new return image
            System.Drawing.Point offset = new System.Drawing.Point((snewwidth - b.Width) / 2, (snewheight - b.Height) / 2);

            // The original-size rectangle is centred on the canvas. The offset goes negative when
            // the canvas is narrower, e.g. (50-100)/2 = -25 in the 90° example.
            System.Drawing.Rectangle rect = new System.Drawing.Rectangle(offset.X, offset.Y, b.Width, b.Height);
            System.Drawing.Point center = new System.Drawing.Point(rect.X + rect.Width / 2, rect.Y + rect.Height / 2);
            // Translating to the centre, rotating and translating back makes the rotation pivot on
            // the image centre. GDI+ turns clockwise for positive angles, so 360-angle turns the
            // image counterclockwise on screen by angle.
            g.TranslateTransform(center.X, center.Y);
            g.RotateTransform(360 - angle);
            g.TranslateTransform(-center.X, -center.Y);
            g.DrawImage(b, rect);

            g.ResetTransform();
            g.Save();
            g.Dispose();

            return returnBitmap;
        }

        /// <summary>
        /// 判断文件是否占用
        /// </summary>
        /// <param name="fileFullName"></param>
        /// <returns></returns>
        public static bool FileIsUsed(string fileFullName)
        {
            // A path that does not exist reports false. Otherwise it tries an exclusive read/write
            // open with FileShare.None, and any failure counts as "in use", including permission
            // errors or a read-only file.
            bool result = false;
            if (!File.Exists(fileFullName))
            {
                result = false;  //指定文件路径不存在
            }
            else
            {
                System.IO.FileStream fs = null;
                try
                {
                    fs = System.IO.File.Open(fileFullName, FileMode.Open, FileAccess.ReadWrite, FileShare.None);
                    result = false;
                }
                catch (IOException)
                {
                    result = true; //文件已被占用
                }
                catch (Exception)
                {
                    result = true; //文件已被占用
                }
                finally
                {
                    if (fs != null)
                    {
                        // Closing the test handle right away keeps the check itself from leaving
                        // the file locked.
                        fs.Close();
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// 读入图片
        /// </summary>
        /// <returns></returns>
        public static Mat ReadPaperImg(string paperPath)
        {
            // Always loads as single-channel grayscale, and the caller owns the returned Mat. For
            // a local path, OpenCV's ImRead gives an empty Mat for an unreadable file rather than
            // throwing.
            Mat imageMat = new Mat();
            try
            {
                if (!IsUrl(paperPath))
                    imageMat = Cv2.ImRead(paperPath, ImreadModes.Grayscale);
                else
                    imageMat = Mat.FromImageData(GetByteByNetFile(paperPath), ImreadModes.Grayscale);
            }
            catch (Exception ex)
            {
                // Releases the native Mat before rethrowing, so a failed load does not keep
                // unmanaged memory.
                imageMat.Dispose();
                throw ex;
            }
            return imageMat;
        }

        /// <summary>
        /// 根据网络文件路径，读取二进制流
        /// </summary>
        /// <param name="url">URL.</param>
        private static byte[] GetByteByNetFile(string url)
        {
            try
            {
                HttpHelper httpHelper = new HttpHelper();
                HttpItem httpItem = new HttpItem()
                {
                    URL = url,             //URL     必需项
                    Encoding = null,       //编码格式（utf-8,gb2312,gbk）     可选项 默认类会自动识别
                    ResultType = ResultType.Byte, //返回数据类型，是Byte还是String
                };
                // Asks HttpHelper for a byte result. Any status other than 200 returns null, while
                // exceptions from the helper reach the caller.
                HttpResult result = httpHelper.GetHtml(httpItem);
                if (result.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    return result.ResultByte;
                }
                else
                {
                    return null;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 是否url
        /// </summary>
        private static bool IsUrl(string str)
        {
            try
            {
                string Url = @"(http|ftp|https):\/\/[\w\-_]+(\.[\w\-_]+)+([\w\-\.,@?^=%&:/~\+#]*[\w\-\@?^=%&/~\+#])?";
                return Regex.IsMatch(str, Url);
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
