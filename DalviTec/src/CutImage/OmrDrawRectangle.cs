/*
 * Implements a PictureBox that overlays editable rectangles for frames, objective groups and
 * options, keyed by ID in lsSelectRect, and lets the user pick, move and resize one of them with
 * the mouse. Mouse down picks a rectangle and grip. Mouse move feeds ChangeSelctImageRect, which
 * recomputes the selection and carries related option rectangles along. Mouse up stores the
 * selection back and calls sycnRect to write the coordinates into the model lists. Option
 * positions are kept relative to their group's X and Y. OnPaint draws the selection in blue with
 * grips and labels, and the other stored rectangles in green, shifted by Offpos.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing.Drawing2D;
using DalviTec;
using System.Drawing.Imaging;
using Models = DalviTec.Models;

namespace CutImage
{
    /// <summary>
    /// 在PictureBox上画一个可以方便拖动大小的矩形
    /// </summary>
    public class OmrDrawRectangle : PictureBox
    {
        /// <summary>
        /// Delegate for a handler that receives an Image; nothing in this class declares an event
        /// of this type or invokes it.
        /// </summary>
        public delegate void CuttedImage(Image image);

        #region prop

        private bool _isHide;
        /// <summary>
        /// When true, OnMouseMove, OnMouseDown, OnMouseUp and the overlay part of OnPaint return
        /// early, so only the base PictureBox image is shown and no editing happens.
        /// </summary>
        internal bool isHide
        {
            set { _isHide = value; }
            get { return _isHide; }
        }
        /// <summary>
        /// Start point of the current drag step; ChangeSelctImageRect moves it to the latest
        /// accepted mouse position, so each move is measured from the previous one rather than from
        /// the first press.
        /// </summary>
        private Point _mouseDownPoint = Point.Empty; // 鼠标按下的点
        private Point _endPoint = Point.Empty;
        private string _strGUID;
        /// <summary>
        /// Key of the rectangle being edited; an empty or null value makes OnMouseDown and
        /// OnMouseUp return before any drag starts or is stored.
        /// </summary>
        internal string strGUID
        {
            set{ _strGUID = value; }
            get{ return _strGUID; }
        }
        private List<tbFrame> _lsFrame;
        private List<Models.tbObjectiveGrp> _lsObjectiveGrp;
        private List<Models.tbObjectQuts> _lsObjectQuts;
        private List<Models.tbCols> _lsCols;
        private List<Models.tbOption> _lsOption;

        /// <summary>
        /// 选中的矩形
        /// </summary>
        private Rectangle _selectRect;
        internal Rectangle SelectRect
        {
            set
            {
                _selectRect = value;
                // An empty value clears the grips but does not repaint, so the caller must call
                // Invalidate itself.
                if (!_selectRect.IsEmpty) // 选取不为空时计算其8个矩阵大小
                {
                    CalCulateSizeGripRect();
                    this.Invalidate();
                }
                else
                {
                    SizeGripRectList.Clear();
                }
            }
            get { return _selectRect; }
        }

        /// <summary>
        /// Working copy of the selection used during a drag; ChangeSelctImageRect builds each
        /// candidate rectangle from it before the result is copied into SelectRect.
        /// </summary>
        private Rectangle _selectImageBounds;

        //红色框列表
        private Dictionary<string, Rectangle> _lsSelectRect;
        /// <summary>
        /// Maps the ID of a frame, objective group or option to its rectangle in control
        /// coordinates; it is created empty on first read and filled by AddRect.
        /// </summary>
        internal Dictionary<string, Rectangle> lsSelectRect
        {
            set { _lsSelectRect = value; }
            get
            {
                if (_lsSelectRect == null)
                {
                    _lsSelectRect = new Dictionary<string, Rectangle>();
                }
                return _lsSelectRect;
            }
        }

        //图片对比时的绿色框列表
        private List<Rectangle> _lsTempRect;
        /// <summary>
        /// Rectangles drawn in dark red on top of the selection; nothing in this class adds to the
        /// list, so its contents come from callers.
        /// </summary>
        internal List<Rectangle> lsTempRect
        {
            get
            {
                if (_lsTempRect == null)
                {
                    _lsTempRect = new List<Rectangle>();
                }
                return _lsTempRect;
            }
        }

        private bool _mouseDown;
        private SizeGrip _sizeGrip;
        /// <summary>
        /// Which handle of the selection the pointer is over, set by SetSizeGrip;
        /// ChangeSelctImageRect uses it to decide which edges a drag moves.
        /// </summary>
        internal SizeGrip SizeGrip
        {
            set { _sizeGrip = value; }
            get { return _sizeGrip; }
        }

        private Dictionary<SizeGrip, Rectangle> _sizeGripRectList;
        /// <summary>
        /// Eight small handle rectangles around SelectRect, rebuilt by CalCulateSizeGripRect each
        /// time a non-empty selection is set.
        /// </summary>
        internal Dictionary<SizeGrip, Rectangle> SizeGripRectList
        {
            get
            {
                if (_sizeGripRectList == null)
                {
                    _sizeGripRectList = new Dictionary<SizeGrip, Rectangle>();
                }
                return _sizeGripRectList;
            }
        }

        /// <summary>
        /// Context menu for right clicks; its items carry a frame ID in Tag and clicking one
        /// selects that frame's rectangle.
        /// </summary>
        private ContextMenuStrip cms = new ContextMenuStrip();

        private Size _size;
        internal Size size
        {
            set { _size = value; }
            get { return _size; }
        }

        /// <summary>
        /// Each of these dictionary properties builds a new Dictionary from its list on every read,
        /// so reading them in loops repeats the work, and ToDictionary throws ArgumentException if
        /// two items share an ID. The model properties on the returned values are assigned
        /// elsewhere, which compiles only for reference types, so those writes reach the objects
        /// held in the lists.
        /// </summary>
        internal Dictionary<string, tbFrame> lsToDictionary
        {
            get
            {
                return lsFrame.ToDictionary(key => key.FrameID, value => value);
            }
        }

        internal Dictionary<string, Models.tbObjectiveGrp> dicObjectiveGrp
        {
            get
            {
                return lsObjectiveGrp.ToDictionary(key => key.grpID, value => value);
            }
        }

        internal Dictionary<string, Models.tbObjectQuts> dicObjectQuts
        {
            get
            {
                return lsObjectQuts.ToDictionary(key => key.QuestionsID, value => value);
            }
        }

        internal Dictionary<string, Models.tbCols> dicCols
        {
            get
            {
                return lsCols.ToDictionary(key => key.colID, value => value);
            }
        }

        internal Dictionary<string, Models.tbOption> dicOption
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
                if (_lsFrame == null)
                {
                    _lsFrame = new List<tbFrame>();
                }
                return _lsFrame;
            }
            set
            {
                _lsFrame = value;
            }
        }

        private List<int> _lsX;
        internal List<int> lsX
        {
            get
            {
                if (_lsX == null)
                {
                    _lsX = new List<int>();
                }
                return _lsX;
            }
            set
            {
                _lsX = value;
            }
        }

        private List<int> _lsY;
        internal List<int> lsY
        {
            get
            {
                if (_lsY == null)
                {
                    _lsY = new List<int>();
                }
                return _lsY;
            }
            set
            {
                _lsY = value;
            }
        }

        internal List<Models.tbObjectiveGrp> lsObjectiveGrp
        {
            get
            {
                if (_lsObjectiveGrp == null)
                {
                    _lsObjectiveGrp = new List<Models.tbObjectiveGrp>();
                }
                return _lsObjectiveGrp;
            }
            set
            {
                _lsObjectiveGrp = value;
            }
        }

        internal List<Models.tbObjectQuts> lsObjectQuts
        {
            get
            {
                if (_lsObjectQuts == null)
                {
                    _lsObjectQuts = new List<Models.tbObjectQuts>();
                }
                return _lsObjectQuts;
            }
            set
            {
                _lsObjectQuts = value;
            }
        }

        internal List<Models.tbCols> lsCols
        {
            get
            {
                if (_lsCols == null)
                {
                    _lsCols = new List<Models.tbCols>();
                }
                return _lsCols;
            }
            set
            {
                _lsCols = value;
            }
        }

        internal List<Models.tbOption> lsOption
        {
            get
            {
                if (_lsOption == null)
                {
                    _lsOption = new List<Models.tbOption>();
                }
                return _lsOption;
            }
            set
            {
                _lsOption = value;
            }
        }

        private Point _Offpos;
        /// <summary>
        /// Offset added to the grips, to lsTempRect entries and to the non-selected rectangles
        /// before they are drawn.
        /// </summary>
        internal Point Offpos
        {
            set { _Offpos = value; }
            get { return _Offpos; }
        }

        /// <summary>
        /// Shared by all instances for label text; it is static and never disposed.
        /// </summary>
        private static readonly Font TextFont = new Font("Times New Roman", 12, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));

        #endregion

        private void InitializeComponent()
        {
        }

        /// <summary>
        /// Registers the control and its context menu with the container so both are disposed with
        /// it, then hooks the menu's item click to CmsSelectedItem.
        /// </summary>
        public OmrDrawRectangle(IContainer container)
        {
            container.Add(this);
            container.Add(cms);
            InitializeComponent();
            cms.ItemClicked += new ToolStripItemClickedEventHandler(CmsSelectedItem);
        }

        protected override void CreateHandle()
        {
            base.CreateHandle();
        }

        protected override void OnLoadCompleted(System.ComponentModel.AsyncCompletedEventArgs e)
        {
            base.OnLoadCompleted(e);
        }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            base.OnMouseWheel(e);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
        }

        /// <summary>
        /// Drags only when the press in OnMouseDown accepted a selection. Hover updates only run
        /// while the cursor is neither Cross nor Hand, so those cursors keep their mode while the
        /// pointer moves.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if(isHide)
            {
                return;
            }

            // 如果按下鼠标左键移动拖动矩形框或改变矩形大小
            if (_mouseDown)
            {
                // Points within 2 pixels of any control edge are ignored, so the rectangle never
                // follows the pointer onto the border.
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
                ChangeSelctImageRect(e.Location);
                Invalidate();
            }
            else if (this.Cursor != Cursors.Cross && this.Cursor != Cursors.Hand)
            {
                // 不处于绘图状态设置鼠标光标到矩形大小、拖动区域
                SetSizeGrip(e.Location);
            }
        }

        /// <summary>
        /// A left press first hit-tests the stored rectangles unless the cursor is Cross or the
        /// pointer is already on a grip of the current selection. The loop does not break, so when
        /// several rectangles contain the point, the last one enumerated becomes selected.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            if (isHide)
            {
                return;
            }
            if (e.Button == MouseButtons.Left)
            {
                if (this.Cursor != Cursors.Cross && this.SizeGrip == SizeGrip.None)
                {
                    foreach (KeyValuePair<string, Rectangle> item in lsSelectRect)
                    {
                        // Rectangles are compared by value, so any entry equal to the current
                        // selection is skipped here.
                        if (item.Value.Equals(SelectRect)) continue;
                        if (item.Value.Contains(e.Location))
                        {
                            SelectRect = item.Value;
                            _selectImageBounds = item.Value;
                            _strGUID = item.Key;
                            SetSizeGrip(e.Location);
                        }
                    }
                }
                // Without a selected key the press does not start a drag.
                if (string.IsNullOrEmpty(_strGUID))
                {
                    return;
                }
                _mouseDown = true;
                _mouseDownPoint = e.Location;
                Invalidate();
            }
        }

        protected override void OnDoubleClick(EventArgs e)
        {
            base.OnDoubleClick(e);
        }

        /// <summary>
        /// Left release ends the drag. Right release builds a menu of the frames under the pointer,
        /// unless the cursor is Cross, in which case it only restores the default cursor.
        /// </summary>
        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            if(isHide)
            {
                return;
            }
            if (e.Button == MouseButtons.Left)
            {
                if (string.IsNullOrEmpty(_strGUID))
                {
                    return;
                }
                // ChangeSelctImageRect removes the selection's entry while dragging, so the final
                // SelectRect is put back under _strGUID here when RectHelper.isAdded returns
                // false.
                if (!RectHelper.isAdded(lsSelectRect, _strGUID))
                {
                    lsSelectRect.Add(_strGUID, SelectRect);
                }
                _endPoint = e.Location;
                _mouseDown = false;
                _mouseDownPoint = Point.Empty;
                Invalidate();
                // Runs after the entry is restored, so the moved rectangle is among those written
                // back to the models.
                sycnRect();
            }
            else if (e.Button == MouseButtons.Right)
            {
                if(Cursor==Cursors.Cross)
                {
                    Cursor = Cursors.Default;
                    return;
                }
                cms.Items.Clear();
                // Every frame ID must have an entry in lsSelectRect, since the indexer throws
                // KeyNotFoundException for a missing key; the menu is shown even when no frame
                // contains the point.
                lsFrame.ForEach(mFrame =>
                {
                    if (lsSelectRect[mFrame.FrameID].Contains(e.Location))
                    {
                        cms.Items.Add(mFrame.FrameName).Tag = mFrame.FrameID;
                    }
                });
                cms.Show(this, e.Location);
            }
        }

        /// <summary>
        /// Label lookup tries, in order, a frame name, a group name and the question name of an
        /// option whose isFirst equals 1, so only the first option of each question is labelled, to
        /// its left.
        /// </summary>
        protected override void OnPaint(PaintEventArgs pe)
        {
            base.OnPaint(pe);
            if(isHide)
            {
                return;
            }
            Graphics g = pe.Graphics; // 画出图像中选定的位置

            g.SmoothingMode = SmoothingMode.AntiAlias;

            // An empty or zero-sized selection draws no blue frame, grips or red rectangles; the
            // other stored rectangles are still drawn below.
            if (SelectRect.Width!=0&&SelectRect.Height!=0)
            {
                Rectangle rect = SelectRect; // 画出矩形框

                using (Pen pen = new Pen(Color.FromArgb(65, 173, 236), 2))
                {
                    g.DrawRectangle(pen, rect);
                    if (lsToDictionary.ContainsKey(strGUID))
                    {
                        DrawImageNameInfo(g, rect, lsToDictionary[strGUID].FrameName);
                    }
                    if (dicObjectiveGrp.ContainsKey(strGUID))
                    {
                        DrawImageNameInfo(g, rect, dicObjectiveGrp[strGUID].grpName);
                    }
                    if (dicOption.ContainsKey(strGUID))
                    {
                        if (dicOption[strGUID].isFirst.Equals(1))
                        {
                            DrawOptionNameInfo(g, rect, dicObjectQuts[dicOption[strGUID].QuestionsID].QuestionsName);
                        }
                    }

                    using (SolidBrush sb = new SolidBrush(Color.FromArgb(24, 142, 206)))
                    {
                        foreach (Rectangle sizeGripRect in SizeGripRectList.Values)
                        {
                            // The foreach variable is a struct copy, so the offset affects only
                            // what is drawn, not the stored grip.
                            sizeGripRect.Offset(Offpos);
                            g.FillRectangle(sb, sizeGripRect);
                        }
                    }

                    lsTempRect.ForEach(temp =>
                    {
                        using (Pen pen1 = new Pen(Color.DarkRed, 2))
                        {
                            temp.Offset(Offpos);
                            g.DrawRectangle(pen1, temp);
                        }
                    });
                }
            }

            // Each rectangle is copied before Offpos is applied, so the stored positions in
            // lsSelectRect stay unshifted.
            foreach (KeyValuePair<string, Rectangle> item in lsSelectRect)
            {
                if (item.Value.Equals(SelectRect)) continue;
                Rectangle rect = item.Value;
                rect.Offset(Offpos);
                using (Pen pen1 = new Pen(Color.LimeGreen, 2))
                {
                    pe.Graphics.DrawRectangle(pen1, rect);
                }
                if (lsToDictionary.ContainsKey(item.Key))
                {
                    DrawImageNameInfo(g, rect, lsToDictionary[item.Key].FrameName);
                }
                if (dicObjectiveGrp.ContainsKey(item.Key))
                {
                    DrawImageNameInfo(g, rect, dicObjectiveGrp[item.Key].grpName);
                }
                if (dicOption.ContainsKey(item.Key))
                {
                    if (dicOption[item.Key].isFirst.Equals(1))
                    {
                        DrawOptionNameInfo(g, rect, dicObjectQuts[dicOption[item.Key].QuestionsID].QuestionsName);
                    }

                }
            }
        }

        /// <summary>
        /// 计算8个控制点矩阵的大小
        /// </summary>
        public void CalCulateSizeGripRect()
        {
            // Places a 6x6 handle centred on each corner and edge midpoint; for rect
            // (100,50,40,20) the centre is (120,60), TopLeft becomes (97,47,6,6) and Right becomes
            // (137,57,6,6). Integer division puts an odd width's midpoint one half pixel left,
            // e.g. width 41 gives X+20.
            Rectangle rect = SelectRect;
            int XPos = rect.X;
            int YPos = rect.Y;
            int XWidthPos = XPos + (rect.Width / 2);
            int YHeightPos = YPos + (rect.Height / 2);

            Dictionary<SizeGrip, Rectangle> sizeGripRectList = SizeGripRectList;
            // Cleared first because Dictionary.Add throws on a key that already exists.
            sizeGripRectList.Clear();
            sizeGripRectList.Add(SizeGrip.TopLeft, new Rectangle(XPos - 3, YPos - 3, 6, 6));
            sizeGripRectList.Add(SizeGrip.TopRight, new Rectangle(rect.Right - 3, YPos - 3, 6, 6));
            sizeGripRectList.Add(SizeGrip.BottomLeft, new Rectangle(XPos - 3, rect.Bottom - 3, 6, 6));
            sizeGripRectList.Add(SizeGrip.BottomRight, new Rectangle(rect.Right - 3, rect.Bottom - 3, 6, 6));
            sizeGripRectList.Add(SizeGrip.Top, new Rectangle(XWidthPos - 3, YPos - 3, 6, 6));
            sizeGripRectList.Add(SizeGrip.Bottom, new Rectangle(XWidthPos - 3, rect.Bottom - 3, 6, 6));
            sizeGripRectList.Add(SizeGrip.Left, new Rectangle(XPos - 3, YHeightPos - 3, 6, 6));
            sizeGripRectList.Add(SizeGrip.Right, new Rectangle(rect.Right - 3, YHeightPos - 3, 6, 6));
        }

        /// <summary>
        /// 显示图像矩形的大小
        /// </summary>
        /// <param name="g"></param>
        /// <param name="rect"></param>
        private void DrawImageSizeInfo(Graphics g, Rectangle rect)
        {
            // For a 120 by 50 rectangle this shows "120x50" on black, right-aligned 3 pixels
            // inside the right edge computed from Location and Size, and just above the
            // rectangle's top.
            string str = string.Format("{0}x{1}", rect.Width, rect.Height);
            Size strSize = TextRenderer.MeasureText(str, TextFont);

            Rectangle rtLayout = new Rectangle(this.Location, this.Size);
            int textLeft = rtLayout.Right - strSize.Width - 3;
            int textTop = rect.Y - strSize.Height - 2;
            Rectangle rtString = new Rectangle(textLeft, textTop, strSize.Width, strSize.Height); // 画出字符串
            g.FillRectangle(Brushes.Black, rtString);
            TextRenderer.DrawText(g, str, TextFont, rtString, Color.White);
        }

        private void DrawImageNameInfo(Graphics g, Rectangle rect, string name)
        {
            string str = name;
            Size strSize = TextRenderer.MeasureText(str, TextFont);
            // The label sits 2 pixels in from the rectangle's left and 2 pixels above its top;
            // with a text height of 20 and rect.Y 100 it spans Y 78 to 98.
            int textLeft = rect.X + 2;
            int textTop = rect.Y - strSize.Height - 2;
            Rectangle rtString = new Rectangle(textLeft, textTop, strSize.Width, strSize.Height); // 画出字符串
            g.FillRectangle(Brushes.Black, rtString);//y轴上方绘制坐标
            TextRenderer.DrawText(g, str, TextFont, rtString, Color.White);
        }

        private void DrawOptionNameInfo(Graphics g, Rectangle rect, string name)
        {
            string str = name;
            Size strSize = TextRenderer.MeasureText(str, TextFont);

            Rectangle rtLayout = new Rectangle(this.Location, this.Size);
            // Places the question label 70 pixels to the left of the option rectangle and 2 pixels
            // above its top, whatever the text width.
            int textLeft = rect.X - 70;
            int textTop = rect.Y - 2;
            Rectangle rtString = new Rectangle(textLeft, textTop, strSize.Width, strSize.Height); // 画出字符串
            g.FillRectangle(Brushes.Black, rtString);
            TextRenderer.DrawText(g, str, TextFont, rtString, Color.White);
        }

        /// <summary>
        /// 获得选中的实际图像区域
        /// </summary>
        /// <param name="endPoint"></param>
        /// <returns></returns>
        private Rectangle GetSelectImageRect(Point endPoint)
        {
            // FromLTRB takes the press point as the top-left and endPoint as the bottom-right
            // corner.
            _selectImageBounds = Rectangle.FromLTRB(_mouseDownPoint.X, _mouseDownPoint.Y, endPoint.X, endPoint.Y);
            return RectHelper.ImageBoundsToRect(_selectImageBounds);
        }

        //拖动或设置框的大小
        private void ChangeSelctImageRect(Point point)
        {
            // Builds a candidate rectangle from the working bounds. For SizeGrip.Right with bounds
            // (10,20,100,50) and point.X 130, right becomes 130 and the result is (10,20,120,50).
            // For SizeGrip.All with the press at (50,40) and the point at (55,43), the whole
            // rectangle shifts by (5,3).
            Rectangle rect = _selectImageBounds;
            int left = rect.Left;
            int top = rect.Top;
            int right = rect.Right;
            int bottom = rect.Bottom;
            bool isAll = false;
            switch (this.SizeGrip)
            {
                case SizeGrip.All:
                    rect.Offset(point.X - _mouseDownPoint.X, point.Y - _mouseDownPoint.Y);                    
                    isAll = true;
                    break;
                case SizeGrip.TopLeft:
                    left = point.X;
                    top = point.Y;
                    break;
                case SizeGrip.TopRight:
                    right = point.X;
                    top = point.Y;
                    break;
                case SizeGrip.BottomLeft:
                    left = point.X;
                    bottom = point.Y;
                    break;
                case SizeGrip.BottomRight:
                    right = point.X;
                    bottom = point.Y;
                    break;
                case SizeGrip.Top:
                    top = point.Y;
                    break;
                case SizeGrip.Bottom:
                    bottom = point.Y;
                    break;
                case SizeGrip.Left:
                    left = point.X;
                    break;
                case SizeGrip.Right:
                    right = point.X;
                    break;
            }
            if (!isAll)
            {
                rect.X = left;
                rect.Y = top;
                rect.Width = right - left;
                rect.Height = bottom - top;
            }
            // A candidate that would stick out past any control edge is dropped whole: the
            // selection stays where it was and _mouseDownPoint is not advanced.
            if (rect.X + rect.Width > this.Width)
            {
                return;
            }
            if (rect.Y + rect.Height > this.Height)
            {
                return;
            }
            if (rect.X < 0)
            {
                return;
            }
            if (rect.Y < 0)
            {
                return;
            }
            // Measured against the selection before it is replaced, so ChangeOptionImageRect gets
            // the distance this step moved the rectangle.
            int moveX = rect.X - _selectRect.X;
            int moveY = rect.Y - _selectRect.Y;
            _mouseDownPoint = point;
            _selectImageBounds = rect;

            // The old entry is found by its rectangle value and removed, then OnMouseUp adds the
            // final rectangle back under _strGUID.
            string key = RectHelper.getKey(lsSelectRect, SelectRect);
            lsSelectRect.Remove(key);//remove the select rect;
            SelectRect = RectHelper.ImageBoundsToRect(rect);            

            // Moving an option reshapes its column, question and sibling rectangles, while moving
            // a group moves its options with it.
            if (dicOption.ContainsKey(_strGUID))
            {
                ChangeOptionImageRect(_strGUID, moveX, moveY);
            }
            if (dicObjectiveGrp.ContainsKey(_strGUID))
            {
                ChangeChildImageRect(_strGUID);
            }
        }

        /// <summary>
        /// Stores the moved option's offset from its group into its column's X and its question's
        /// Y. It then updates the other options: same-group options lying right of or below the new
        /// position shift by moveX or moveY, and options in the same column or question are aligned
        /// to the new X or Y.
        /// </summary>
        private void ChangeOptionImageRect(string key, int moveX, int moveY)
        {
            string strColID = dicOption[key].colID;
            string strQID = dicObjectQuts[dicOption[key].QuestionsID].QuestionsID;
            // The group lookups use dicOption[key].grpID, so the option's group must be in
            // lsObjectiveGrp or the indexer throws KeyNotFoundException.
            dicCols[strColID].X = _selectRect.X - dicObjectiveGrp[dicOption[key].grpID].X;
            dicObjectQuts[strQID].Y = _selectRect.Y - dicObjectiveGrp[dicOption[key].grpID].Y;

            foreach (var row in dicOption)
            {
                if (row.Value.grpID.Equals(dicOption[key].grpID) && !row.Key.Equals(key))
                {
                    // Each entry is removed and added again because Rectangle is a struct and
                    // rectTemp is a copy; lsSelectRect is a different dictionary from the one
                    // being enumerated, so the loop can change it.
                    Rectangle rectTemp = lsSelectRect[row.Key];
                    if (rectTemp.X > _selectRect.X)
                    {
                        rectTemp.X += moveX;
                    }
                    if (rectTemp.Y > _selectRect.Y)
                    {
                        rectTemp.Y += moveY;
                    }
                    lsSelectRect.Remove(row.Key); lsSelectRect.Add(row.Key, rectTemp);
                }
                if (row.Value.colID.Equals(strColID) && !row.Key.Equals(key))
                {
                    Rectangle rectTemp = lsSelectRect[row.Key];
                    rectTemp.X = _selectRect.X;
                    lsSelectRect.Remove(row.Key); lsSelectRect.Add(row.Key, rectTemp);
                }
                if (row.Value.QuestionsID.Equals(strQID) && !row.Key.Equals(key))
                {
                    Rectangle rectTemp = lsSelectRect[row.Key];
                    rectTemp.Y = _selectRect.Y;
                    lsSelectRect.Remove(row.Key); lsSelectRect.Add(row.Key, rectTemp);
                }
            }

            // Saves the option's own position relative to its group, e.g. selection X 150 in a
            // group at X 100 stores X 50.
            dicOption[key].X = _selectRect.X - dicObjectiveGrp[dicOption[key].grpID].X;
            dicOption[key].Y = _selectRect.Y - dicObjectiveGrp[dicOption[key].grpID].Y;
            dicOption[key].Width = _selectRect.Width;
            dicOption[key].Height = _selectRect.Height;
        }

        /// <summary>
        /// Repositions every option of the moved group from the group's new corner plus the
        /// option's stored relative offset, so an option stored at (50,30) in a group moved to
        /// (200,80) lands at (250,110).
        /// </summary>
        private void ChangeChildImageRect(string key)
        {
            foreach (var row in dicOption)
            {
                if (row.Value.grpID.Equals(key))
                {
                    Rectangle rectTemp = lsSelectRect[row.Key];
                    rectTemp.X = _selectRect.X + row.Value.X;
                    rectTemp.Y = _selectRect.Y + row.Value.Y;
                    lsSelectRect.Remove(row.Key); lsSelectRect.Add(row.Key, rectTemp);
                }
            }
        }

        /// <summary>
        /// 根据鼠标位置定位于图像矩形上的哪个位置
        /// </summary>
        /// <param name="point"></param>
        private void SetSizeGrip(Point point)
        {
            // Grips are tested in dictionary order and the first hit wins; on a tiny selection
            // where handles overlap, an earlier handle takes priority.
            this.SizeGrip = SizeGrip.None;
            foreach (SizeGrip key in SizeGripRectList.Keys)
            {
                if (SizeGripRectList[key].Contains(point))
                {
                    this.SizeGrip = key;
                    break;
                }
            }

            #region 是否将光标设置到可拖动的控制点矩形区域
            // A point inside the selection but on no handle means the whole rectangle is moved.
            if (this.SizeGrip == SizeGrip.None)
                if (SelectRect.Contains(point))
                {
                    this.SizeGrip = SizeGrip.All;
                }
            #endregion

            #region 设置鼠标光标样式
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
            #endregion
        }

        /// <summary>
        /// Clears the selection and its grips, drops its entry from lsSelectRect and resets the
        /// key, so further presses do nothing until a rectangle is selected again. Only the
        /// rectangle is removed; the model lists are left unchanged.
        /// </summary>
        public void delete()
        {
            SelectRect = new Rectangle();
            _selectImageBounds = new Rectangle();
            lsSelectRect.Remove(_strGUID);
            _strGUID = "";
            Invalidate();
        }

        public void RefreshRect()
        {
            Invalidate();
        }

        /// <summary>
        /// Creates a rectangle for each group, and for each option using its group, both placed
        /// relative to p. Dictionary.Add throws ArgumentException if an ID is already present, so
        /// the map must not already hold these IDs, and every option's grpID must exist in
        /// lsObjectiveGrp.
        /// </summary>
        public void AddRect(Point p)
        {
            lsObjectiveGrp.ForEach(mObjectiveGrp =>
            {
                lsSelectRect.Add(
                    mObjectiveGrp.grpID,
                    RectHelper.GetRectByModels(mObjectiveGrp, p)
                    );
            });
            lsOption.ForEach(mOption =>
            {
                lsSelectRect.Add(
                    mOption.OptionID,
                    RectHelper.GetRectByModels(dicObjectiveGrp[mOption.grpID], mOption, p)
                    );
            });
            Invalidate();
        }

        /// <summary>
        /// Makes the rectangle stored under strUID the selection and repaints; an unknown key
        /// leaves the selection unchanged and returns it as it was.
        /// </summary>
        public Rectangle selectRect(string strUID)
        {
            foreach (KeyValuePair<string, Rectangle> item in lsSelectRect)
            {
                if (item.Key.Equals(strUID))
                {
                    SelectRect = item.Value;
                    _selectImageBounds = item.Value;
                    _strGUID = item.Key;
                    Invalidate();
                }
            }
            return SelectRect;
        }

        /// <summary>
        /// Writes every stored rectangle back into the models: groups get absolute positions and
        /// sizes, while options, their column's X and their question's Y get positions relative to
        /// their group's current X and Y.
        /// </summary>
        private void sycnRect()
        {
            foreach (KeyValuePair<string, Rectangle> row in lsSelectRect)
            {
                if (dicObjectiveGrp.ContainsKey(row.Key))
                {
                    dicObjectiveGrp[row.Key].X = row.Value.X;
                    dicObjectiveGrp[row.Key].Y = row.Value.Y;
                    dicObjectiveGrp[row.Key].Width = row.Value.Width;
                    dicObjectiveGrp[row.Key].Height = row.Value.Height;
                }
                else if (dicOption.ContainsKey(row.Key))
                {
                    dicOption[row.Key].X = row.Value.X - dicObjectiveGrp[dicOption[row.Key].grpID].X;
                    dicOption[row.Key].Y = row.Value.Y - dicObjectiveGrp[dicOption[row.Key].grpID].Y;
                    dicOption[row.Key].Width = row.Value.Width;
                    dicOption[row.Key].Height = row.Value.Height;
                    dicCols[dicOption[row.Key].colID].X = row.Value.X - dicObjectiveGrp[dicOption[row.Key].grpID].X;
                    dicObjectQuts[dicOption[row.Key].QuestionsID].Y = row.Value.Y - dicObjectiveGrp[dicOption[row.Key].grpID].Y;
                }
            }
        }

        /// <summary>
        /// Reads the frame ID that OnMouseUp put in the clicked item's Tag and selects that
        /// rectangle.
        /// </summary>
        private void CmsSelectedItem(object sender, EventArgs e)
        {
            selectRect((string)((ToolStripItemClickedEventArgs)e).ClickedItem.Tag);
        }
    }
}
