/*
 * Lets the user draw, select, move and resize rectangles over the image shown in this PictureBox,
 * and keeps them in step with linked models of frames, groups, questions, columns and options.
 * Rectangles are stored in image pixels in lsSelectRect, keyed by ID. They are multiplied by
 * initZoom for painting and hit tests, and mouse points are divided by it on the way back. A mouse
 * press picks a rectangle and a grip, moves drag or resize it, and release stores it again and
 * runs sycnRect, which writes positions into the models. Option models hold offsets relative to
 * their group, and the lsObjectQuts and lsOption setters attach questions to groups and options to
 * questions. In "OMR" mode, finishing a cross-cursor drag cuts that part of the image, runs a
 * bounding-box search and fills lsTempRect with detected cells.
 */
using DalviTec;
using DalviTec.Forms;
using DalviTec.Models;
using Emgu.CV;
using Emgu.CV.Structure;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Linq;
using System.Windows.Forms;

namespace CutImage
{
    public class DrawRectangle : PictureBox
    {
        /// <summary>
        /// True while a new rectangle is being drawn. OnMouseMove then builds SelectRect from
        /// _mouseDownPoint to the cursor instead of moving or resizing an existing one.
        /// </summary>
        private Boolean _isDraw = false;
        /// <summary>
        /// Screen-pixel point where the current press or the last drag step began;
        /// ChangeSelctImageRect measures each step of a move from here and then resets it.
        /// </summary>
        private Point _mouseDownPoint = Point.Empty;
        private Point _endPoint = Point.Empty;
        private String _strGUID = String.Empty;
        /// <summary>
        /// Mode string. "OMR" turns on cell detection when a drawing ends and turns off the
        /// double-click dialogs; any other value leaves both as they are.
        /// </summary>
        private String _flag = "TPL";
        private List<tbFrame> _lsFrame;
        private List<tbObjectiveGrp> _lsObjectiveGrp;
        private List<tbObjectQuts> _lsObjectQuts;
        private List<tbCols> _lsCols;
        private List<tbOption> _lsOption;
        /// <summary>
        /// The selected rectangle in image pixels, the same units as the values in lsSelectRect.
        /// </summary>
        private Rectangle _selectRect = Rectangle.Empty;
        /// <summary>
        /// The selected rectangle in screen pixels (image pixels times initZoom); resizing edits
        /// these edges before they are scaled back into _selectRect.
        /// </summary>
        private Rectangle _selectImageBounds = Rectangle.Empty;
        /// <summary>
        /// Every placed rectangle, keyed by frame, group or option ID, in image pixels.
        /// </summary>
        private Dictionary<string, Rectangle> _lsSelectRect;
        /// <summary>
        /// Detected cell rectangles from the OMR search, keyed by generated IDs and painted in dark
        /// red.
        /// </summary>
        private Dictionary<string, Rectangle> _lsTempRect;
        private Dictionary<string, myLine> _lsTempLine;
        private Boolean _mouseDown = false;
        private SizeGrip _sizeGrip;
        /// <summary>
        /// Grip handles of the selection, built in image pixels by CalCulateSizeGripRect and scaled
        /// when hit-tested or painted.
        /// </summary>
        private Dictionary<SizeGrip, Rectangle> _sizeGripRectList;
        /// <summary>
        /// Cell size reported by the bounding-box search; every detected cell gets this width and
        /// height.
        /// </summary>
        private Size _size = Size.Empty;
        /// <summary>
        /// Column and row offsets from the bounding-box search, relative to the cut region; each X
        /// paired with each Y gives one cell.
        /// </summary>
        private List<int> _lsX;
        private List<int> _lsY;
        private Rectangle _selectedOption;
        private static readonly Font TextFont = new Font("Times New Roman", 12, FontStyle.Bold, GraphicsUnit.Point, 0);
        private static readonly Font TextFontAnser = new Font("Times New Roman", 10, FontStyle.Bold, GraphicsUnit.Point, 0);
        private ContextMenuStrip cms = new ContextMenuStrip();
        /// <summary>
        /// Screen pixels per image pixel. All conversions multiply or divide by it and truncate
        /// with an int cast, so at 1.5 an image X of 7 is drawn at 10.
        /// </summary>
        private System.Double _initZoom = 1;
        private String _currentSelectedFrameID;
        /// <summary>
        /// When true, moving an option also moves the options that share its group, column or
        /// question, and moving a group carries its options. When false, option letters are painted
        /// instead.
        /// </summary>
        private bool isSycnMove = true;
        /// <summary>
        /// Chooses the OpenCV-based bounding-box search over the default one when an OMR drawing
        /// ends.
        /// </summary>
        private bool _isNewDraw;

        public DrawRectangle(IContainer container)
        {
            // Adding both the control and its context menu to the container ties their disposal to
            // the container's.
            container.Add(this);
            container.Add(cms);
            InitializeComponent();
            // A clicked context-menu item selects the rectangle whose key equals the item's text.
            cms.ItemClicked += CmsSelectedItem;
        }

        internal Double initZoom
        {
            get
            {
                return _initZoom;
            }
            set
            {
                _initZoom = value;
            }
        }

        internal Rectangle SelectRect
        {
            get
            {
                return this._selectRect;
            }
            set
            {
                // A non-empty value rebuilds the eight grips and repaints. An empty value clears
                // the grips without repainting, so callers that clear the selection call
                // Invalidate themselves.
                this._selectRect = value;
                if (!this._selectRect.IsEmpty)
                {
                    CalCulateSizeGripRect();
                    Invalidate();
                }
                else
                {
                    SizeGripRectList.Clear();
                }
            }
        }

        internal Boolean isDraw
        {
            get { return _isDraw; }
            set { _isDraw = value; }
        }

        internal String strGUID
        {
            get { return _strGUID; }
            set { _strGUID = value; }
        }

        internal String flag
        {
            get { return _flag; }
            set { _flag = value; }
        }

        internal SizeGrip SizeGrip
        {
            get
            {
                return _sizeGrip;
            }
            set
            {
                _sizeGrip = value;
            }
        }

        internal Size size
        {
            get
            {
                return _size;
            }
            set
            {
                _size = value;
            }
        }

        internal Dictionary<SizeGrip, Rectangle> SizeGripRectList
        {
            get
            {
                // Created on first use, so the grip list is never null when read.
                if (this._sizeGripRectList == null)
                {
                    this._sizeGripRectList = new Dictionary<SizeGrip, Rectangle>();
                }
                return this._sizeGripRectList;
            }
        }

        internal Dictionary<string, Rectangle> lsTempRect
        {
            get
            {
                if (_lsTempRect == null)
                {
                    _lsTempRect = new Dictionary<string, Rectangle>();
                }
                return _lsTempRect;
            }
            set { _lsTempRect = value; }
        }

        internal Dictionary<string, myLine> lsTempLine
        {
            get
            {
                if (_lsTempLine == null)
                {
                    _lsTempLine = new Dictionary<string, myLine>();
                }
                return _lsTempLine;
            }
            set { _lsTempLine = value; }
        }

        internal Dictionary<string, Rectangle> lsSelectRect
        {
            get
            {
                if (_lsSelectRect == null)
                {
                    _lsSelectRect = new Dictionary<string, Rectangle>();
                }
                return _lsSelectRect;
            }
            set { _lsSelectRect = value; }
        }

        /// <summary>
        /// Builds a new dictionary from lsFrame on every access. Lookups after a list change
        /// therefore see the current items, and a duplicate FrameID throws ArgumentException.
        /// </summary>
        internal Dictionary<string, tbFrame> lsToDictionary
        {
            get
            {
                return lsFrame.ToDictionary(key => key.FrameID, value => value);
            }
        }

        /// <summary>
        /// Like lsToDictionary, rebuilt on each access. The X and Y assignments through these
        /// dictionaries change the items held in the lists, which works only because the model
        /// types are classes.
        /// </summary>
        internal Dictionary<string, tbObjectiveGrp> dicObjectiveGrp
        {
            get
            {
                return lsObjectiveGrp.ToDictionary(key => key.grpID, value => value);
            }
        }

        internal Dictionary<string, tbObjectQuts> dicObjectQuts
        {
            get
            {
                return lsObjectQuts.ToDictionary(key => key.QuestionsID, value => value);
            }
        }

        internal Dictionary<string, tbCols> dicCols
        {
            get
            {
                return lsCols.ToDictionary(key => key.colID, value => value);
            }
        }

        internal Dictionary<string, tbOption> dicOption
        {
            get
            {
                return lsOption.ToDictionary(key => key.OptionID, value => value);
            }
        }

        internal List<tbFrame> lsFrame
        {
            get
            {
                if (this._lsFrame == null)
                {
                    this._lsFrame = new List<tbFrame>();
                }
                return this._lsFrame;
            }
            set
            {
                this._lsFrame = value;
            }
        }

        internal List<int> lsX
        {
            get
            {
                if (this._lsX == null)
                {
                    this._lsX = new List<int>();
                }
                return this._lsX;
            }
            set
            {
                this._lsX = value;
            }
        }

        internal List<int> lsY
        {
            get
            {
                if (this._lsY == null)
                {
                    this._lsY = new List<int>();
                }
                return this._lsY;
            }
            set
            {
                this._lsY = value;
            }
        }

        internal List<tbObjectiveGrp> lsObjectiveGrp
        {
            get
            {
                if (this._lsObjectiveGrp == null)
                {
                    this._lsObjectiveGrp = new List<tbObjectiveGrp>();
                }
                return this._lsObjectiveGrp;
            }
            set
            {
                this._lsObjectiveGrp = value;
            }
        }

        internal List<tbObjectQuts> lsObjectQuts
        {
            get
            {
                if (this._lsObjectQuts == null)
                {
                    this._lsObjectQuts = new List<tbObjectQuts>();
                }
                return this._lsObjectQuts;
            }
            set
            {
                this._lsObjectQuts = value;
                // Questions are attached to the groups already in lsObjectiveGrp, so groups have
                // to be assigned before questions.
                SetQutsToGroup();
            }
        }

        internal List<tbCols> lsCols
        {
            get
            {
                if (this._lsCols == null)
                {
                    this._lsCols = new List<tbCols>();
                }
                return this._lsCols;
            }
            set
            {
                this._lsCols = value;
            }
        }

        internal List<tbOption> lsOption
        {
            get
            {
                if (this._lsOption == null)
                {
                    this._lsOption = new List<tbOption>();
                }
                return this._lsOption;
            }
            set
            {
                this._lsOption = value;
                // Options are attached to the questions already in lsObjectQuts, so questions have
                // to be assigned before options.
                SetOptionToQuts();
            }
        }

        public String CurrentSelectedFrameID
        {
            get
            {
                return _currentSelectedFrameID;
            }
            set
            {
                _currentSelectedFrameID = value;
            }
        }

        public bool IsSycnMove
        {
            get
            {
                return isSycnMove;
            }
            set
            {
                isSycnMove = value;
            }
        }

        public bool IsNewDraw
        {
            get
            {
                return _isNewDraw;
            }
            set
            {
                _isNewDraw = value;
            }
        }

        private void InitializeComponent()
        {
        }

        private void DrawImageSizeInfo(Graphics g, Rectangle rect)
        {
            // Label text is the rectangle's size, for example "120x40".
            String info = String.Format("{0}x{1}", rect.Width, rect.Height);
            Size size = TextRenderer.MeasureText(info, TextFont);

            // The label is right-aligned against the control's right edge, worked out from
            // Location and Size, and placed just above the rectangle's top.
            Rectangle bounds = new Rectangle(this.Location, this.Size);

            Int32 x = bounds.Right - size.Width - 3;
            Int32 y = rect.Y - size.Height - 2;
            Rectangle textBounds = new Rectangle(x, y, size.Width, size.Height);

            g.FillRectangle(Brushes.Black, textBounds);
            TextRenderer.DrawText(g, info, TextFont, textBounds, Color.White);
        }

        /// <summary>
        /// 绘制
        /// </summary>
        /// <param name="g"></param>
        /// <param name="rect"></param>
        private void DrawImageNameInfo(Graphics g, Rectangle rect, String name)
        {
            // Draws a black label with white text that starts 2 pixels right of the rectangle's
            // left edge, with its bottom 2 pixels above the rectangle's top.
            String info = name;
            Size size = TextRenderer.MeasureText(info, TextFont);

            Int32 x = rect.X + 2;
            Int32 y = rect.Y - size.Height - 2;
            Rectangle textBounds = new Rectangle(x, y, size.Width, size.Height);

            g.FillRectangle(Brushes.Black, textBounds);
            TextRenderer.DrawText(g, info, TextFont, textBounds, Color.White);
        }

        /// <summary>
        /// 显示答案
        /// </summary>
        /// <param name="g"></param>
        /// <param name="rect"></param>
        /// <param name="name"></param>
        private void DrawImageAnserInfo(Graphics g, Rectangle rect, String name)
        {
            // Draws an option letter on a red fill with alpha 160 out of 255, so the image shows
            // through; the box sits 1 pixel above and right of the given point.
            String info = name;
            Size size = TextRenderer.MeasureText(info, TextFontAnser);

            Int32 x = rect.X + 1;
            Int32 y = rect.Y - size.Height - 1;
            Rectangle textBounds = new Rectangle(x, y, size.Width, size.Height);

            // The brush is disposed after the fill because TextRenderer draws the text without it.
            using (SolidBrush brush = new SolidBrush(Color.FromArgb(160, Color.Red)))
            {
                g.FillRectangle(brush, textBounds);
            }
            TextRenderer.DrawText(g, info, TextFontAnser, textBounds, Color.White);
        }

        /// <summary>
        /// 设置横竖标体标题
        /// </summary>
        private void DrawOptionNameInfo(Graphics g, Rectangle rect, String name, Int32 IsVertical)
        {
            // Places a question title beside its first option. For a horizontal question
            // (IsVertical 0) the label starts 70 pixels left of the option, and for any other
            // value it sits 50 pixels above it.
            String info = name;
            Size size = TextRenderer.MeasureText(info, TextFont);

            Rectangle bounds = new Rectangle(this.Location, this.Size);

            Int32 x = 0;
            Int32 y = 0;
            if (IsVertical.Equals(0))
            {
                x = rect.X - 70;
                y = rect.Y - 2;
            }
            else
            {
                x = rect.X - 2;
                y = rect.Y - 50;
            }


            Rectangle textBounds = new Rectangle(x, y, size.Width, size.Height);

            g.FillRectangle(Brushes.Black, textBounds);
            TextRenderer.DrawText(g, info, TextFont, textBounds, Color.White);
        }

        #region 图片剪切逻辑操作
        private Rectangle GetSelectImageRect(Point endPoint)
        {
            // Both corners are screen points. RectHelper.ImageBoundsToRect turns them into a
            // rectangle, which is then divided by initZoom to get image pixels. At zoom 2, a drag
            // from (40,60) to (140,100) that yields (40,60,100,40) becomes (20,30,50,20).
            _selectImageBounds = Rectangle.FromLTRB(_mouseDownPoint.X, _mouseDownPoint.Y, endPoint.X, endPoint.Y);
            Rectangle rect = RectHelper.ImageBoundsToRect(_selectImageBounds);
            rect.X = (int)(rect.X / initZoom);
            rect.Y = (int)(rect.Y / initZoom);
            rect.Width = (int)(rect.Width / initZoom);
            rect.Height = (int)(rect.Height / initZoom);
            return rect;
        }

        /// <summary>
        /// Applies one mouse step to the selection while a grip is held. The edges are changed in
        /// screen pixels, the result is scaled back to image pixels, and linked options or group
        /// children follow when IsSycnMove is set.
        /// </summary>
        private void ChangeSelctImageRect(Point point)
        {
            Rectangle bounds = _selectImageBounds;
            Int32 lx = bounds.Left;
            Int32 rx = bounds.Right;
            Int32 ty = bounds.Top;
            Int32 by = bounds.Bottom;

            bool isMove = false;
            switch (SizeGrip)
            {
                // Dragging the body moves the whole rectangle by the distance from the last point.
                // Every other grip sets only the edges it touches.
                case SizeGrip.All:
                    bounds.Offset(point.X - _mouseDownPoint.X, point.Y - _mouseDownPoint.Y);
                    isMove = true;
                    break;
                case SizeGrip.TopLeft:
                    lx = point.X;
                    ty = point.Y;
                    break;
                case SizeGrip.TopRight:
                    rx = point.X;
                    ty = point.Y;
                    break;
                case SizeGrip.BottomLeft:
                    lx = point.X;
                    by = point.Y;
                    break;
                case SizeGrip.BottomRight:
                    rx = point.X;
                    by = point.Y;
                    break;
                case SizeGrip.Top:
                    ty = point.Y;
                    break;
                case SizeGrip.Bottom:
                    by = point.Y;
                    break;
                case SizeGrip.Left:
                    lx = point.X;
                    break;
                case SizeGrip.Right:
                    rx = point.X;
                    break;
                default:
                    break;
            }

            if (!isMove)
            {
                // Rebuilt from the four edges, so dragging an edge past the opposite one yields a
                // negative width or height.
                bounds.X = lx;
                bounds.Y = ty;
                bounds.Width = rx - lx;
                bounds.Height = by - ty;
            }

            // A step that would put the rectangle outside the control is dropped whole, and
            // _mouseDownPoint is left unchanged, so the next step is measured from the last
            // accepted point.
            if (bounds.X + bounds.Width > this.Width)
            {
                return;
            }

            if (bounds.Y + bounds.Height > this.Height)
            {
                return;
            }

            if (bounds.X < 0)
            {
                return;
            }

            if (bounds.Y < 0)
            {
                return;
            }

            // The offsets are worked out in image pixels against the old SelectRect before it is
            // replaced; ChangeOptionImageRect uses them to shift the options of the same group
            // that lie to the right of or below it.
            Int32 moveX = (int)(bounds.X / initZoom) - _selectRect.X;
            Int32 moveY = (int)(bounds.Y / initZoom) - _selectRect.Y;

            // Later steps are measured from this point, so each move adds only the distance since
            // the last step.
            _mouseDownPoint = point;
            _selectImageBounds = bounds;

            // The old entry is removed here and the moved rectangle is added back under _strGUID
            // by OnMouseUp, so lsSelectRect holds no entry for it during the drag.
            string key = RectHelper.getKey(lsSelectRect, SelectRect);
            lsSelectRect.Remove(key);

            // Set twice: first in screen pixels, then scaled to image pixels. The second set
            // rebuilds the grips from the image-pixel rectangle.
            SelectRect = RectHelper.ImageBoundsToRect(bounds);
            Rectangle temp = SelectRect;
            temp.X = (int)(SelectRect.X / initZoom);
            temp.Y = (int)(SelectRect.Y / initZoom);
            temp.Width = (int)(SelectRect.Width / initZoom);
            temp.Height = (int)(SelectRect.Height / initZoom);
            SelectRect = temp;

            // _strGUID picks the branch: an option ID shifts its linked options, a group ID moves
            // the options of that group.
            if (dicOption.ContainsKey(_strGUID) && IsSycnMove)
            {
                ChangeOptionImageRect(_strGUID, moveX, moveY);
            }
            if (dicObjectiveGrp.ContainsKey(_strGUID) && IsSycnMove)
            {
                ChangeChildImageRect(_strGUID);
            }
        }
        // 键位来控制
        private void ChangeSelctImageRectByKeyDown(Point point)
        {
            // Moves the selection to a new top-left corner given in image pixels, keeping its
            // size, and updates the stored rectangle and the models at once because no mouse-up
            // follows a key press.
            Rectangle bounds = _selectImageBounds;
            Int32 lx = bounds.Left;
            Int32 rx = bounds.Right;
            Int32 ty = bounds.Top;
            Int32 by = bounds.Bottom;
            // point is in image pixels; bounds holds screen pixels.
            bounds.X = (int)(point.X * initZoom);
            bounds.Y = (int)(point.Y * initZoom);
            // The same bounds checks as for mouse moves: a key move that would leave the control
            // is ignored.
            if (bounds.X + bounds.Width > this.Width)
            {
                return;
            }

            if (bounds.Y + bounds.Height > this.Height)
            {
                return;
            }

            if (bounds.X < 0)
            {
                return;
            }

            if (bounds.Y < 0)
            {
                return;
            }

            // Offsets are taken before SelectRect changes. For example, pressing Right on a
            // selection at X 50 gives point.X 51 and moveX 1.
            Int32 moveX = point.X - _selectRect.X;
            Int32 moveY = point.Y - _selectRect.Y;

            _mouseDownPoint = bounds.Location;
            _selectImageBounds = bounds;

            // The key is looked up while SelectRect still holds the old location, because
            // RectHelper.getKey finds it from that rectangle value.
            string key = RectHelper.getKey(lsSelectRect, SelectRect);

            Rectangle temp = SelectRect;
            temp.X = point.X;
            temp.Y = point.Y;
            SelectRect = temp;

            if (dicOption.ContainsKey(_strGUID) && IsSycnMove)
            {
                ChangeOptionImageRect(_strGUID, moveX, moveY);
            }
            if (dicObjectiveGrp.ContainsKey(_strGUID) && IsSycnMove)
            {
                ChangeChildImageRect(_strGUID);
            }
            // Unlike the mouse path, the entry stays in lsSelectRect and only its location is
            // replaced. sycnRect then writes the new positions into the models.
            Rectangle rect = lsSelectRect[key];
            rect.Location = point;
            lsSelectRect[key] = rect;
            sycnRect();
        }
        /// <summary>
        /// key is an option ID, and _selectRect already holds that option's new position. The
        /// column and question offsets relative to the group are taken from it: for a horizontal
        /// question the column takes X and the question takes Y, and for a vertical question the
        /// roles swap. Every other option then gets the moved option's size and is shifted or
        /// aligned.
        /// </summary>
        private void ChangeOptionImageRect(string key, Int32 moveX, Int32 moveY)
        {
            string colsID = dicOption[key].colID;
            string qutsID = dicObjectQuts[dicOption[key].QuestionsID].QuestionsID;
            if (dicObjectQuts[qutsID].IsVertical.Equals(0))
            {
                dicCols[colsID].X = _selectRect.X - dicObjectiveGrp[dicOption[key].grpID].X;
                dicObjectQuts[qutsID].Y = _selectRect.Y - dicObjectiveGrp[dicOption[key].grpID].Y;
            }
            else
            {
                dicObjectQuts[qutsID].X = _selectRect.X - dicObjectiveGrp[dicOption[key].grpID].X;
                dicCols[colsID].Y = _selectRect.Y - dicObjectiveGrp[dicOption[key].grpID].Y;
            }

            foreach (var item in dicOption)
            {
                if (!item.Key.Equals(_strGUID))
                {
                    // Every other option takes the moved option's width and height, whatever its
                    // group.
                    Rectangle rect = lsSelectRect[item.Key];
                    rect.Width = _selectRect.Width;
                    rect.Height = _selectRect.Height;

                    string colIDTemp = dicOption[item.Key].colID;
                    string qutsIDTemp = dicObjectQuts[dicOption[item.Key].QuestionsID].QuestionsID;
                    // Options of the same group that lie right of or below the moved option's new
                    // position are shifted by the move, so the grid keeps its spacing.
                    if (item.Value.grpID.Equals(dicOption[key].grpID) && !item.Key.Equals(key))
                    {
                        if (rect.X > _selectRect.X)
                        {
                            rect.X = rect.X + moveX;
                        }

                        if (rect.Y > _selectRect.Y)
                        {
                            rect.Y = rect.Y + moveY;
                        }
                    }
                    // Options in the same column or the same question are lined up exactly with
                    // the moved option on the shared axis. Which axis that is depends on the
                    // option's own question orientation.
                    if (dicObjectQuts[qutsIDTemp].IsVertical.Equals(0))
                    {
                        if (item.Value.colID.Equals(colsID) && !item.Key.Equals(key))
                        {
                            rect.X = _selectRect.X;
                        }
                        if (item.Value.QuestionsID.Equals(qutsID) && !item.Key.Equals(key))
                        {
                            rect.Y = _selectRect.Y;
                        }
                    }
                    else
                    {
                        if (item.Value.colID.Equals(colsID) && !item.Key.Equals(key))
                        {
                            rect.Y = _selectRect.Y;
                        }
                        if (item.Value.QuestionsID.Equals(qutsID) && !item.Key.Equals(key))
                        {
                            rect.X = _selectRect.X;
                        }
                    }
                    // The other option's column and question offsets are written back from its new
                    // position, relative to its group.
                    if (dicObjectQuts[qutsIDTemp].IsVertical.Equals(0))
                    {
                        dicCols[colIDTemp].X = rect.X - dicObjectiveGrp[dicOption[item.Key].grpID].X;
                        dicObjectQuts[qutsIDTemp].Y = rect.Y - dicObjectiveGrp[dicOption[item.Key].grpID].Y;
                    }
                    else
                    {
                        dicObjectQuts[qutsIDTemp].X = rect.X - dicObjectiveGrp[dicOption[item.Key].grpID].X;
                        dicCols[colIDTemp].Y = rect.Y - dicObjectiveGrp[dicOption[item.Key].grpID].Y;
                    }

                    lsSelectRect[item.Key] = rect;
                }
            }
            // The moved option's own model is written last, as an offset from its group's
            // top-left, together with its size.
            dicOption[key].X = _selectRect.X - dicObjectiveGrp[dicOption[key].grpID].X;
            dicOption[key].Y = _selectRect.Y - dicObjectiveGrp[dicOption[key].grpID].Y;
            dicOption[key].Width = _selectRect.Width;
            dicOption[key].Height = _selectRect.Height;
        }

        /// <summary>
        /// key is a group ID; _selectRect already holds the group's new position. Each option of
        /// the group is placed at the group origin plus its stored offset and keeps its size. For
        /// example, a group at (100,50) with an option offset of (20,10) puts that option at
        /// (120,60).
        /// </summary>
        private void ChangeChildImageRect(string key)
        {
            foreach (var item in dicOption)
            {
                if (item.Value.grpID.Equals(key))
                {
                    Rectangle rect = lsSelectRect[item.Key];
                    rect.X = _selectRect.X + item.Value.X;
                    rect.Y = _selectRect.Y + item.Value.Y;
                    lsSelectRect[item.Key] = rect;
                }
            }
        }
        #endregion

        private void SetSizeGrip(Point point)
        {
            // Grips are checked first and the first one hit wins; only when no grip is hit does a
            // point inside the selection mean a whole-body move.
            this.SizeGrip = SizeGrip.None;
            foreach (SizeGrip item in this.SizeGripRectList.Keys)
            {
                Rectangle rect = SizeGripRectList[item];
                // Grip rectangles are stored in image pixels, so each is scaled up to screen
                // pixels before the test.
                rect.X = (int)(rect.X * initZoom);
                rect.Y = (int)(rect.Y * initZoom);
                rect.Width = (int)(rect.Width * initZoom);
                rect.Height = (int)(rect.Height * initZoom);
                if (rect.Contains(point))
                {
                    this.SizeGrip = item;
                    break;
                }
            }

            if (this.SizeGrip == SizeGrip.None)
            {
                Rectangle temp = SelectRect;
                temp.X = (int)(temp.X * initZoom);
                temp.Y = (int)(temp.Y * initZoom);
                temp.Width = (int)(temp.Width * initZoom);
                temp.Height = (int)(temp.Height * initZoom);
                if (temp.Contains(point))
                {
                    this.SizeGrip = SizeGrip.All;
                }
            }

            // The cursor shows which way the grip resizes: diagonal for corners, vertical for top
            // and bottom, horizontal for left and right, four arrows for a move.
            switch (this.SizeGrip)
            {
                case SizeGrip.TopLeft:
                case SizeGrip.BottomRight:
                    this.Cursor = Cursors.SizeNWSE;
                    break;
                case SizeGrip.TopRight:
                case SizeGrip.BottomLeft:
                    this.Cursor = Cursors.SizeNESW;
                    break;
                case SizeGrip.Top:
                case SizeGrip.Bottom:
                    this.Cursor = Cursors.SizeNS;
                    break;
                case SizeGrip.Left:
                case SizeGrip.Right:
                    this.Cursor = Cursors.SizeWE;
                    break;
                case SizeGrip.All:
                    this.Cursor = Cursors.SizeAll;
                    break;
                default:
                    this.Cursor = Cursors.Default;
                    break;
            }
        }

        /// <summary>
        /// 删除选中区域
        /// </summary>
        public void delete()
        {
            // Removes the selected rectangle from lsSelectRect by _strGUID and leaves nothing
            // selected. The linked model lists are not changed here.
            SelectRect = Rectangle.Empty;
            _selectImageBounds = Rectangle.Empty;
            if (_strGUID != null)
            {
                lsSelectRect.Remove(_strGUID);
            }
            _strGUID = "";
            Invalidate();
        }

        /// <summary>
        /// 刷新Rect
        /// </summary>
        public void RefreshRect()
        {
            // Only repaints; stored rectangles and models are left as they are.
            Invalidate();
        }

        public void AddRect()
        {
            // Builds lsSelectRect from the models: groups by grpID, then options placed from their
            // group. Dictionary.Add throws on a key that is already present, so RemoveRects must
            // run before a second call.
            this.lsObjectiveGrp.ForEach(mObjectiveGrp =>
            {
                lsSelectRect.Add(mObjectiveGrp.grpID, RectHelper.GetRectByModels(mObjectiveGrp, new Point(0, 0)));
            });

            this.lsOption.ForEach(mOption =>
            {
                // An option whose grpID is not among the groups throws KeyNotFoundException, so
                // every option needs its group in lsObjectiveGrp.
                lsSelectRect.Add(mOption.OptionID, RectHelper.GetRectByModels(dicObjectiveGrp[mOption.grpID], mOption, new Point(0, 0)));
            });
            Invalidate();
        }

        public void RemoveRects()
        {
            lsSelectRect.Clear();
        }

        public Rectangle selectRect(string strUID)
        {
            // Selects the rectangle stored under strUID, sets its screen bounds and repaints. With
            // no match, the current selection is returned unchanged.
            foreach (var item in lsSelectRect)
            {
                if (item.Key.Equals(strUID))
                {
                    this.SelectRect = item.Value;
                    this._selectImageBounds = new Rectangle((int)(item.Value.X * initZoom), (int)(item.Value.Y * initZoom), (int)(item.Value.Width * initZoom), (int)(item.Value.Height * initZoom));
                    _strGUID = item.Key;
                    Invalidate();
                }
            }
            return SelectRect;
        }
        /// <summary>
        /// 同步矩形数据
        /// </summary>
        private void sycnRect()
        {
            // Writes every stored rectangle into its model. Groups take the absolute position and
            // size. Options take offsets from their group's current model position, and those
            // offsets are also copied to the option's column and question.
            foreach (var items in lsSelectRect)
            {
                if (dicObjectiveGrp.ContainsKey(items.Key))
                {
                    dicObjectiveGrp[items.Key].X = items.Value.X;
                    dicObjectiveGrp[items.Key].Y = items.Value.Y;
                    dicObjectiveGrp[items.Key].Width = items.Value.Width;
                    dicObjectiveGrp[items.Key].Height = items.Value.Height;
                }
                else if (dicOption.ContainsKey(items.Key))
                {
                    dicOption[items.Key].X = items.Value.X - dicObjectiveGrp[dicOption[items.Key].grpID].X;
                    dicOption[items.Key].Y = items.Value.Y - dicObjectiveGrp[dicOption[items.Key].grpID].Y;
                    dicOption[items.Key].Width = items.Value.Width;
                    dicOption[items.Key].Height = items.Value.Height;
                    // As in ChangeOptionImageRect, a horizontal question's column takes X and the
                    // question takes Y; a vertical question swaps the roles.
                    if (dicObjectQuts[dicOption[items.Key].QuestionsID].IsVertical.Equals(0))
                    {
                        dicCols[dicOption[items.Key].colID].X = items.Value.X - dicObjectiveGrp[dicOption[items.Key].grpID].X;
                        dicObjectQuts[dicOption[items.Key].QuestionsID].Y = items.Value.Y - dicObjectiveGrp[dicOption[items.Key].grpID].Y;
                    }
                    else
                    {
                        dicObjectQuts[dicOption[items.Key].QuestionsID].X = items.Value.X - dicObjectiveGrp[dicOption[items.Key].grpID].X;
                        dicCols[dicOption[items.Key].colID].Y = items.Value.Y - dicObjectiveGrp[dicOption[items.Key].grpID].Y;
                    }
                }
            }
        }
        private void SycnRectToGrp()
        {
            // Copies the stored rectangles into the options reached through each group's question
            // lists. These values are absolute image positions, not the group-relative offsets
            // option models hold elsewhere.
            foreach (var items in lsObjectiveGrp)
            {
                foreach (var item in items.Quts)
                {
                    foreach (var it in item.Options)
                    {
                        if (lsSelectRect.ContainsKey(it.OptionID))
                        {
                            it.X = lsSelectRect[it.OptionID].X;
                            it.Y = lsSelectRect[it.OptionID].Y;
                            it.Width = lsSelectRect[it.OptionID].Width;
                            it.Height = lsSelectRect[it.OptionID].Height;
                        }
                    }

                }
            }
        }

        /// <summary>
        /// Writes option models back into lsSelectRect, for IDs already present only; the option's
        /// X and Y are taken as absolute values.
        /// </summary>
        private void SycnGrpToRect()
        {
            foreach (var items in lsObjectiveGrp)
            {
                foreach (var item in items.Quts)
                {
                    foreach (var it in item.Options)
                    {
                        if (lsSelectRect.Keys.Contains(it.OptionID))
                        {
                            lsSelectRect[it.OptionID] = new Rectangle(it.X, it.Y, it.Width, it.Height);
                        }
                    }
                }
            }
        }



        #region 计算缩放样式8个动态的位置
        /// <summary>
        ///   计算8个控制点的位置
        /// </summary>
        public void CalCulateSizeGripRect()
        {
            // Builds eight 6-by-6 handles centred on the corners and edge midpoints of SelectRect,
            // in image pixels. For a rectangle (10,20,40,30), TopLeft is (7,17,6,6) and Right is
            // (47,32,6,6).
            Rectangle rect = SelectRect;
            Int32 lx = rect.X;
            Int32 ty = rect.Y;
            Int32 mx = lx + rect.Width / 2;
            Int32 my = ty + rect.Height / 2;

            Dictionary<SizeGrip, Rectangle> dicSizeGrip = SizeGripRectList;
            // The list is cleared before the adds because Dictionary.Add throws on a grip that is
            // already present.
            dicSizeGrip.Clear();

            dicSizeGrip.Add(SizeGrip.TopLeft, new Rectangle(lx - 3, ty - 3, 6, 6));
            dicSizeGrip.Add(SizeGrip.TopRight, new Rectangle(rect.Right - 3, ty - 3, 6, 6));
            dicSizeGrip.Add(SizeGrip.BottomLeft, new Rectangle(lx - 3, rect.Bottom - 3, 6, 6));
            dicSizeGrip.Add(SizeGrip.BottomRight, new Rectangle(rect.Right - 3, rect.Bottom - 3, 6, 6));
            dicSizeGrip.Add(SizeGrip.Top, new Rectangle(mx - 3, ty - 3, 6, 6));
            dicSizeGrip.Add(SizeGrip.Bottom, new Rectangle(mx - 3, rect.Bottom - 3, 6, 6));
            dicSizeGrip.Add(SizeGrip.Left, new Rectangle(lx - 3, my - 3, 6, 6));
            dicSizeGrip.Add(SizeGrip.Right, new Rectangle(rect.Right - 3, my - 3, 6, 6));
        }
        #endregion

        #region 选中矩形事件
        protected override void OnPaint(PaintEventArgs pe)
        {
            base.OnPaint(pe);

            Graphics g = pe.Graphics;
            g.SmoothingMode = SmoothingMode.AntiAlias;

            // The selection layer (fill, outline, labels, grips, detected cells) is painted only
            // when the selection has both a width and a height.
            if (SelectRect.Width != 0 && SelectRect.Height != 0)
            {
                Rectangle rect = this.SelectRect;
                // When not drawing, SelectRect is scaled to screen pixels here. While drawing, it
                // is scaled inside the pen block, after the fill.
                if (!isDraw)
                {
                    rect.X = (int)(SelectRect.X * initZoom);
                    rect.Y = (int)(SelectRect.Y * initZoom);
                    rect.Width = (int)(SelectRect.Width * initZoom);
                    rect.Height = (int)(SelectRect.Height * initZoom);
                }
                if (_mouseDown)
                {
                    // The light fill shows only while a press is active and either a new drawing
                    // is under way (cross cursor) or a grip is held.
                    if (this.Cursor == Cursors.Cross || this.SizeGrip != SizeGrip.None)
                    {
                        using (SolidBrush brush = new SolidBrush(Color.FromArgb(90, Color.FromArgb(229, 243, 251))))
                        {
                            g.FillRectangle(brush, rect);
                        }

                        if (this.lsToDictionary.ContainsKey(this.strGUID))
                        {
                            DrawImageNameInfo(g, rect, this.lsToDictionary[this.strGUID].FrameName);
                        }
                    }
                }

                using (Pen pen = new Pen(Color.FromArgb(65, 173, 236), 2))
                {
                    if (isDraw)
                    {
                        rect.X = (int)(SelectRect.X * initZoom);
                        rect.Y = (int)(SelectRect.Y * initZoom);
                        rect.Width = (int)(SelectRect.Width * initZoom);
                        rect.Height = (int)(SelectRect.Height * initZoom);
                    }
                    g.DrawRectangle(pen, rect);

                    if (this.lsToDictionary.ContainsKey(this.strGUID))
                    {
                        DrawImageNameInfo(g, rect, this.lsToDictionary[this.strGUID].FrameName);
                    }

                    if (this.dicObjectiveGrp.ContainsKey(this.strGUID))
                    {
                        DrawImageNameInfo(g, rect, this.dicObjectiveGrp[this.strGUID].grpName);
                    }

                    if (this.dicOption.ContainsKey(this.strGUID))
                    {
                        if (this.dicOption[this.strGUID].isFirst.Equals(1) && !string.IsNullOrEmpty(this.dicObjectQuts[this.dicOption[this.strGUID].QuestionsID].QuestionsName))
                        {
                            DrawOptionNameInfo(g, rect, this.dicObjectQuts[this.dicOption[this.strGUID].QuestionsID].QuestionsName, this.dicObjectQuts[this.dicOption[this.strGUID].QuestionsID].IsVertical);
                        }
                    }

                    // Grip positions are scaled but their 6-pixel size is not, so the handles look
                    // the same size at any zoom.
                    using (SolidBrush brush = new SolidBrush(Color.FromArgb(24, 142, 206)))
                    {
                        foreach (Rectangle item in SizeGripRectList.Values)
                        {
                            Rectangle temp = item;
                            temp.X = (int)(item.X * initZoom);
                            temp.Y = (int)(item.Y * initZoom);
                            temp.Width = item.Width;
                            temp.Height = item.Height;
                            g.FillRectangle(brush, temp);
                        }
                    }

                    #region 新识别图片绘制

                    // Detected cells and lines are painted only inside the selection block, so
                    // they are hidden whenever nothing is selected.
                    foreach (var item in lsTempRect.Values)
                    {
                        Rectangle itemTemp = item;
                        itemTemp.X = (int)(item.X * initZoom);
                        itemTemp.Y = (int)(item.Y * initZoom);
                        itemTemp.Width = (int)(item.Width * initZoom);
                        itemTemp.Height = (int)(item.Height * initZoom);

                        using (Pen lipen = new Pen(Color.DarkRed, 2))
                        {
                            g.DrawRectangle(lipen, itemTemp);
                        }
                    }

                    foreach (var item in lsTempLine.Values)
                    {
                        Point p0 = new Point((int)(item.p0.X * initZoom), (int)(item.p0.Y * initZoom));
                        Point p1 = new Point((int)(item.p1.X * initZoom), (int)(item.p1.Y * initZoom));

                        using (Pen lipen = new Pen(Color.DarkRed, 2))
                        {
                            g.DrawLine(lipen, p0, p1);
                        }
                    }

                    #endregion
                }
            }

            foreach (var item in lsSelectRect)
            {
                // Rectangles equal in value to the selection are skipped, because the selection is
                // painted in blue above.
                if (!item.Value.Equals(SelectRect))
                {
                    Rectangle rect = item.Value;
                    rect.X = (int)(item.Value.X * initZoom);
                    rect.Y = (int)(item.Value.Y * initZoom);
                    rect.Width = (int)(item.Value.Width * initZoom);
                    rect.Height = (int)(item.Value.Height * initZoom);


                    using (Pen pen = new Pen(Color.LimeGreen, 2))
                    {
                        pe.Graphics.DrawRectangle(pen, rect);
                    }

                    if (this.lsToDictionary.ContainsKey(item.Key))
                    {
                        DrawImageNameInfo(g, rect, this.lsToDictionary[item.Key].FrameName);
                    }

                    if (this.dicObjectiveGrp.ContainsKey(item.Key))
                    {
                        DrawImageNameInfo(g, rect, this.dicObjectiveGrp[item.Key].grpName);
                    }

                    if (this.dicOption.ContainsKey(item.Key))
                    {
                        // Only the first option of a question carries the question title, so each
                        // question is labelled once.
                        if (this.dicOption[item.Key].isFirst.Equals(1))
                        {
                            DrawOptionNameInfo(g, rect, this.dicObjectQuts[this.dicOption[item.Key].QuestionsID].QuestionsName, this.dicObjectQuts[this.dicOption[item.Key].QuestionsID].IsVertical);
                        }
                    }
                }
            }

            // Letters are painted when IsSycnMove is false.
            if (!IsSycnMove)
            {
                DrawOptionSerialNo(g);
            }
        }

        /// <summary>
        /// 绘制选项编号
        /// </summary>
        public void DrawOptionSerialNo(Graphics g)
        {
            // Labels each option with a letter from its index in its question's option list, A for
            // index 0. There are fourteen letters, so an index of 14 or more throws
            // IndexOutOfRangeException.
            String[] optionSort = { "A", "B", "C", "D", "E", "F", "G", "H", "I", "J", "K", "L", "M", "N" };
            Rectangle rect = new Rectangle();
            string strOption = "";
            foreach (var grp in lsObjectiveGrp)
            {
                foreach (var qus in grp.Quts)
                {
                    foreach (var opt in qus.Options)
                    {
                        // IndexOf returns the first position of the option, so an option listed
                        // twice in one question gets the letter of its first position.
                        strOption = optionSort[qus.Options.IndexOf(opt)];
                        Size size = TextRenderer.MeasureText(strOption, TextFontAnser);
                        // Letters are centred horizontally in the zoomed option box; the Y uses half
                        // of (height + text height), and DrawImageAnserInfo then draws above that
                        // point.
                        rect = new Rectangle((int)((grp.X + opt.X) * initZoom) + ((int)(opt.Width * initZoom) - size.Width) / 2, (int)((grp.Y + opt.Y) * initZoom) + ((int)(opt.Height * initZoom) + size.Height) / 2, opt.Width, opt.Height);
                        // The option model's X and Y are offsets, so the group position is added
                        // before zooming to get screen pixels.
                        DrawImageAnserInfo(g, rect, strOption);
                    }
                }
            }
        }
        #endregion

        protected override void CreateHandle()
        {
            base.CreateHandle();
        }

        #region 鼠标事件重载
        protected override void OnLoadCompleted(AsyncCompletedEventArgs e)
        {
            base.OnLoadCompleted(e);
        }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            base.OnMouseWheel(e);
        }

        /// <summary>
        /// Arrow keys move the selection by one image pixel through MoveRegion, which keeps the
        /// grips, stored rectangles and model data in step.
        /// </summary>
        protected override void OnPreviewKeyDown(PreviewKeyDownEventArgs e)
        {
            base.OnPreviewKeyDown(e);
            // Arrow keys do nothing without a selection; any other key still triggers a repaint.
            if (!SelectRect.IsEmpty)
            {
                switch (e.KeyCode)
                {
                    case Keys.Up:
                        MoveRegion(e.KeyCode);
                        break;
                    case Keys.Down:
                        MoveRegion(e.KeyCode);
                        break;
                    case Keys.Left:
                        MoveRegion(e.KeyCode);
                        break;
                    case Keys.Right:
                        MoveRegion(e.KeyCode);
                        break;
                    default:

                        break;
                }
                Invalidate();
            }
        }

        /// <summary>
        /// 根据按键移动区域
        /// </summary>
        /// <param name="key"></param>
        public void MoveRegion(Keys key)
        {
            // Builds the selection's new top-left one image pixel away in the key's direction and
            // hands it to ChangeSelctImageRectByKeyDown. Any other key leaves point at (0,0), and
            // that point is passed on as the new location.
            if (!SelectRect.IsEmpty)
            {
                Point point = new Point();
                switch (key)
                {

                    case Keys.Up:
                        point = new Point(SelectRect.X, SelectRect.Y - 1);
                        break;
                    case Keys.Down:
                        point = new Point(SelectRect.X, SelectRect.Y + 1);
                        break;
                    case Keys.Left:
                        point = new Point(SelectRect.X - 1, SelectRect.Y);
                        break;
                    case Keys.Right:
                        point = new Point(SelectRect.X + 1, SelectRect.Y);
                        break;
                    default:
                        break;
                }
                ChangeSelctImageRectByKeyDown(point);
                Invalidate();
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            // A right-button drag does nothing but reset the cursor and end drawing mode.
            if (e.Button == MouseButtons.Right)
            {
                this.Cursor = Cursors.Default;
                isDraw = false;
                return;
            }

            if (_mouseDown)
            {

                // Moves within two pixels of the edge are ignored, so a drag that reaches the
                // border stops updating.
                if (isDraw)
                {
                    if (e.Location.X > this.Width - 2)
                    {
                        return;
                    }
                    if (e.Location.X < 2)
                    {
                        return;
                    }
                    if (e.Location.Y > this.Height - 2)
                    {
                        return;
                    }
                    if (e.Location.Y < 2)
                    {
                        return;
                    }
                    // While drawing, each move rebuilds the selection from the press point to the
                    // cursor.
                    this.SelectRect = GetSelectImageRect(e.Location);
                    _endPoint = e.Location;
                    Invalidate();
                }
                else
                {
                    if (e.Location.X > this.Width - 2)
                    {
                        return;
                    }
                    if (e.Location.X < 2)
                    {
                        return;
                    }
                    if (e.Location.Y > this.Height - 2)
                    {
                        return;
                    }
                    if (e.Location.Y < 2)
                    {
                        return;
                    }
                    // Not drawing means a grip or the body is held, so the step moves or resizes
                    // the selection.
                    ChangeSelctImageRect(e.Location);

                    Invalidate();
                }
            }
            else
            {
                // With no button held, hovering updates the grip and cursor. This is skipped for
                // the cross (drawing) and hand cursors so they stay in place.
                if (this.Cursor != Cursors.Cross && this.Cursor != Cursors.Hand)
                {
                    SetSizeGrip(e.Location);
                }
            }
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            bool right = e.Button == MouseButtons.Right;
            if (e.Button == MouseButtons.Left || right)
            {
                // Hit-testing is skipped while drawing or when a grip is already under the cursor,
                // so pressing a grip of the selection keeps it selected.
                if (this.Cursor != Cursors.Cross && this.SizeGrip == SizeGrip.None)
                {
                    Boolean isSelected = false;
                    // The loop does not stop at the first hit. Among overlapping rectangles, the
                    // last one enumerated under the point is selected.
                    foreach (KeyValuePair<string, Rectangle> item in lsSelectRect)
                    {
                        Rectangle regionTemp = item.Value;
                        if (!regionTemp.Equals(SelectRect))
                        {
                            Rectangle rect = item.Value;
                            rect.X = (int)(regionTemp.X * initZoom);
                            rect.Y = (int)(regionTemp.Y * initZoom);
                            rect.Width = (int)(regionTemp.Width * initZoom);
                            rect.Height = (int)(regionTemp.Height * initZoom);

                            if (rect.Contains(e.Location))
                            {
                                this.SelectRect = item.Value;
                                _selectedOption = item.Value;
                                this._selectImageBounds = rect;
                                _strGUID = item.Key;
                                SetSizeGrip(e.Location);
                                isSelected = true;
                            }
                        }
                    }

                    // A press on empty space clears the selection and sets _strGUID to null, so no
                    // drag starts.
                    if (!isSelected)
                    {
                        SelectRect = Rectangle.Empty;
                        _selectImageBounds = this.SelectRect;
                        _strGUID = null;
                        Invalidate();
                    }
                }

                if (!string.IsNullOrEmpty(_strGUID))
                {
                    // Only the left button starts a drag; a right press selects without dragging.
                    this._mouseDown = !right;
                    this._mouseDownPoint = e.Location;
                    Invalidate();
                }

                if (right)
                {
                    this.Cursor = Cursors.Default;
                }
            }
        }

        /// <summary>
        /// Runs the same hit test as OnMouseDown for a given screen point and selects what it
        /// finds, but leaves the selection alone when nothing is hit.
        /// </summary>
        public void ProcessGuid(Point point)
        {
            foreach (KeyValuePair<string, Rectangle> item in lsSelectRect)
            {
                if (!item.Value.Equals(SelectRect))
                {
                    Rectangle rect = item.Value;
                    rect.X = (int)(item.Value.X * initZoom);
                    rect.Y = (int)(item.Value.Y * initZoom);
                    rect.Width = (int)(item.Value.Width * initZoom);
                    rect.Height = (int)(item.Value.Height * initZoom);

                    if (rect.Contains(point))
                    {
                        this.SelectRect = item.Value;
                        this._selectImageBounds = rect;
                        _strGUID = item.Key;
                        SetSizeGrip(point);
                    }
                }
            }
        }

        protected override void OnDoubleClick(EventArgs e)
        {
            base.OnDoubleClick(e);
            // In OMR mode or while drawing, double-clicks open nothing.
            if (_flag.Equals("OMR") || this.Cursor.Equals(Cursors.Cross))
            {
                return;
            }
            if (!string.IsNullOrEmpty(_strGUID))
            {
                Rectangle temp = SelectRect;
                temp.X = (int)(temp.X * initZoom);
                temp.Y = (int)(temp.Y * initZoom);
                temp.Width = (int)(temp.Width * initZoom);
                temp.Height = (int)(temp.Height * initZoom);
                // A dialog opens only when the press point saved by OnMouseDown lies inside the
                // zoomed selection.
                if (temp.Contains(_mouseDownPoint))
                {
                    // The selected ID is looked up as a frame, so it must be a frame ID; any other
                    // ID throws KeyNotFoundException.
                    switch (lsToDictionary[_strGUID].FrameType)
                    {
                        // 识别框
                        case 4:
                            {
                                frmTestOMR omr = new frmTestOMR();
                                omr._Frame = lsToDictionary[_strGUID];
                                // The cut is taken from a full-size copy of Image using
                                // image-pixel coordinates. The copy is disposed after cutting, and
                                // the cut bitmap only after the modal dialog closes.
                                Bitmap bmp = new Bitmap(Image, Image.Size);
                                Bitmap image = RectHelper.Cut(bmp, _selectRect);
                                bmp.Dispose();
                                omr.image = image;
                                omr.ShowDialog();
                                omr.Dispose();
                                image.Dispose();
                                break;
                            }
                        case 5:
                            {
                                frmObjective omr = new frmObjective();
                                omr._Frame = lsToDictionary[_strGUID];
                                Bitmap bmp = new Bitmap(Image, Image.Size);
                                Bitmap image = RectHelper.Cut(bmp, _selectRect);
                                bmp.Dispose();
                                omr.image = image;
                                omr.ShowDialog();
                                omr.Dispose();
                                image.Dispose();
                                break;
                            }
                        case 6:
                            {
                                // This frame type opens its editor without an image.
                                frmFrameEdit omr = new frmFrameEdit();
                                omr.mFrame = lsToDictionary[_strGUID];
                                omr.ShowDialog();
                                omr.Dispose();
                                break;
                            }
                        case 7:
                            {
                                frmChooseDo omr = new frmChooseDo();
                                omr._Frame = lsToDictionary[_strGUID];
                                Bitmap bmp = new Bitmap(Image, Image.Size);
                                Bitmap image = RectHelper.Cut(bmp, _selectRect);
                                bmp.Dispose();
                                omr.image = image;
                                omr.ShowDialog();
                                omr.Dispose();
                                image.Dispose();
                                break;
                            }
                        default:
                            break;
                    }
                }
            }
        }

        private void CmsSelectedItem(object sender, EventArgs e)
        {
            // The clicked item's text is used as the rectangle key.
            selectRect(((ToolStripItemClickedEventArgs)e).ClickedItem.ToString());
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            if (e.Button == MouseButtons.Left)
            {
                // Releasing the left button with the cross cursor ends a drawing: the cursor and
                // drawing flag are reset before any OMR processing.
                if (this.Cursor == Cursors.Cross)
                {
                    this.Cursor = Cursors.Default;
                    isDraw = false;
                    if (_flag.Equals("OMR"))
                    {
                        Bitmap bmp = new Bitmap(Image, Image.Size);
                        // The selection is clipped to the image's right and bottom edges. The
                        // field is changed directly, so the grips are not rebuilt.
                        if (_selectRect.X + _selectRect.Width > Image.Size.Width)
                        {
                            _selectRect.Width = Image.Size.Width - _selectRect.X;
                        }
                        if (_selectRect.Y + _selectRect.Height > Image.Size.Height)
                        {
                            _selectRect.Height = Image.Size.Height - _selectRect.Y;
                        }
                        // An empty region returns before the cut, and also before the rectangle is
                        // stored below.
                        if (_selectRect.Width.Equals(0) || _selectRect.Height.Equals(0))
                        {
                            bmp.Dispose();
                            return;
                        }

                        #region 区域选择
                        Bitmap image = RectHelper.Cut(bmp, _selectRect);
                        bmp.Dispose();
                        if (!IsNewDraw)
                        {
                            // Both searches return a cell size and lists of X and Y offsets
                            // relative to the cut region; IsNewDraw picks the OpenCV one.
                            CutImageUnits.PicHelper.FindBundingBox(image, out _size, out _lsX, out _lsY);
                        }
                        else
                        {
                            CutImageUnits.PicHelper.FindBundingBoxByOpenCV(image, out _size, out _lsX, out _lsY);
                        }
                        image.Dispose();
                        // Every Y is paired with every X, so 3 rows and 4 columns give 12 cells.
                        // Each is moved by the region's origin into image pixels and stored under
                        // a new 32-character upper-case hex ID.
                        lsY.ForEach(y =>
                        {
                            lsX.ForEach(x =>
                            {
                                Rectangle rect = new Rectangle(x + _selectRect.X,
                                  y + _selectRect.Y, size.Width, size.Height);
                                lsTempRect.Add(Guid.NewGuid().ToString("N").ToUpper(), rect);
                            });
                        });
                        Invalidate();
                        #endregion
                    }
                }
                if (!string.IsNullOrEmpty(_strGUID))
                {
                    // A rectangle that is not yet stored, such as a new drawing or a moved one
                    // removed during the drag, is added under _strGUID.
                    if (!RectHelper.isAdded(lsSelectRect, _strGUID))
                    {
                        lsSelectRect.Add(_strGUID, SelectRect);
                    }
                    _endPoint = e.Location;

                    this._mouseDown = false;
                    // Clearing the press state stops later mouse moves from dragging; sycnRect
                    // then copies the result into the models.
                    this._mouseDownPoint = Point.Empty;
                    Invalidate();
                    sycnRect();
                }
            }
        }
        #endregion

        public delegate void CuttedImage(Image image);

        /// <summary>
        /// 使题组对齐
        /// </summary>
        public void AlineByFirstGroup()
        {
            // Lines every group up from its first option. The first option of the first question
            // is the anchor, and each option i of question q is placed at anchor +
            // (HorizontalSpacing·i, VerticalSpacing·q). With anchor (100,200), spacing 30 and 25,
            // option 1 of question 2 goes to (130,250).
            try
            {
                int VerticalSpacing = 0;
                int HorizontalSpacing = 0;
                //获取题组第一行选项
                tbOption firstOption = new tbOption();

                // Option models are first given absolute positions from the stored rectangles, so
                // the arithmetic below works in image pixels. SycnGrpToRect and sycnRect then
                // write the positions back and turn them into offsets again.
                SycnRectToGrp();

                foreach (var grp in lsObjectiveGrp)
                {

                    grp.SetVerAndHorizSpace();
                    // The spacings are taken from the first group only and used for every group.
                    if (lsObjectiveGrp.IndexOf(grp) == 0)
                    {
                        VerticalSpacing = grp.VerticalSpacing;
                        HorizontalSpacing = lsObjectiveGrp[0].HorizontalSpacing;
                    }

                    foreach (var item in grp.Quts)
                    {
                        int qutsIndex = grp.Quts.IndexOf(item);
                        for (int i = 0; i < item.Options.Count; i++)
                        {
                            if (qutsIndex == 0)
                            {
                                if (i == 0)
                                {
                                    // firstOption carries over between groups, so a group whose
                                    // first question has no options is aligned to the previous
                                    // group's anchor.
                                    firstOption = item.Options[i];
                                }
                                else
                                {
                                    item.Options[i].X = firstOption.X + HorizontalSpacing * i;
                                    item.Options[i].Y = firstOption.Y;
                                }
                            }
                            else
                            {
                                item.Options[i].X = firstOption.X + HorizontalSpacing * i;
                                item.Options[i].Y = firstOption.Y + VerticalSpacing * qutsIndex;
                            }
                        }
                    }
                }
                SycnGrpToRect();
                sycnRect();
                Invalidate();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// 题目信息加入到题组
        /// </summary>
        public void SetQutsToGroup()
        {
            // Gives each group a new list of the questions whose grpID matches. It reads the field
            // directly, so a null question list throws ArgumentNullException from Where.
            foreach (var grp in lsObjectiveGrp)
            {
                grp.Quts = _lsObjectQuts.Where(it => it.grpID == grp.grpID).ToList();
            }
        }
        /// <summary>
        /// 选项加入到题目
        /// </summary>
        public void SetOptionToQuts()
        {
            // Gives each question a new list of the options whose QuestionsID matches. Groups and
            // questions that are added later are not linked until this runs again.
            foreach (var qut in lsObjectQuts)
            {
                qut.Options = _lsOption.Where(it => it.QuestionsID == qut.QuestionsID).ToList();
            }
        }

        public void ClearGroupInfo()
        {
            // The lists cleared here are the ones built by SetQutsToGroup and SetOptionToQuts, so
            // lsObjectQuts and lsOption themselves keep their items. Clearing requires both links
            // to have been built, or a null list throws.
            foreach (var grp in lsObjectiveGrp)
            {
                grp.Quts.Clear();
            }
            foreach (var qut in lsObjectQuts)
            {
                qut.Options.Clear();
            }
        }
    }
}
