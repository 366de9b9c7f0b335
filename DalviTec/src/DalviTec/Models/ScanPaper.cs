/*
 * Holds the state for scanning one exam course. It loads student, question, subjective-detail and
 * template data from the server API and hands the template frames and objective questions to the
 * RecOmr reader. It also builds the WinForms views that show the results. The loaders must run in
 * a fixed order: questions fill recTplObject, template images fill DicTplImg, and only then are
 * the frames converted and passed to ReadTplInfo. Each recognised paper becomes a grid row that
 * moves to the top, and selecting a row loads that paper's scanned pages into the per-page picture
 * boxes.
 */
#pragma warning disable CS8632
using Newtonsoft.Json;
using RecOmr;
using RecOmr.Entity;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Reflection;
using System.Windows.Forms;
using System.Linq;
using Newtonsoft.Json.Linq;
using OpenCvSharp;
using System.IO;
using System.Net.Http;
using System.Diagnostics;
using System.Drawing;
using OpenCvSharp.Extensions;

namespace DalviTec.Models
{
    /// <summary>
    /// 一张待扫描的试卷
    /// </summary>
    public class ScanPaper
    {
        #region 属性
        private string _courseCode;
        private string _examCourseId;
        private string _courseName;
        private int _isTmpl;
        private string _imgPathBase;
        private string _BatchId;
        /// <summary>
        /// Set by InitFrame to the first frame whose FrameType equals 4. It stays null when no
        /// frame matches, and in that case the user only gets a message box.
        /// </summary>
        private tbFrame _barCodeFrame;
        private IContainer _container;
        /// <summary>
        /// Last value computed by RecognitionRate, a percentage from 0 to 100.
        /// </summary>
        private double _omrRecRate;
        //读卡器对象
        private RecOmr.RecOmr _recOmrObject = new RecOmr.RecOmr();
        private tbCourse _course = new tbCourse();
        /// <summary>
        /// Integer setting per RecOmrType, exposed through RecPra so callers can read or replace
        /// it.
        /// </summary>
        private Dictionary<RecOmrType, int> _recPra = new Dictionary<RecOmrType, int>()
        {
            { (RecOmrType)2, 55 },
            { (RecOmrType)3, 50 },
            { (RecOmrType)4, 50 },
            { (RecOmrType)5, 55 },
            { (RecOmrType)7, 55 }
        };
        /// <summary>
        /// Keyed by whatever string the caller chooses. DicStudentTestNo re-keys the same values by
        /// PaperId on each read.
        /// </summary>
        private ConcurrentDictionary<string, tbStudentTestNo> lStudentTestNo = new ConcurrentDictionary<string, tbStudentTestNo>();
        /// <summary>
        /// Pages waiting to be shown or recognised. InitOmrList scans these values for a matching
        /// PaperId, and DicScanPageItem re-keys them by PageId.
        /// </summary>
        private ConcurrentDictionary<string, tbScanPageItem> lsScanPageItem = new ConcurrentDictionary<string, tbScanPageItem>();
        private List<tbScanOption> lsScanOption = new List<tbScanOption>();
        /// <summary>
        /// Frames in the reader's T_TPL_FRAME form, built by InitFrame and passed with recTplObject
        /// to ReadTplInfo.
        /// </summary>
        private List<T_TPL_FRAME> recFrames = new List<T_TPL_FRAME>();
        /// <summary>
        /// Filled by InitQuestions with one entry per objective question; answer and score fields
        /// are left blank or zero.
        /// </summary>
        private List<T_TPL_OBJECTIVE_QUESTIONS> recTplObject = new List<T_TPL_OBJECTIVE_QUESTIONS>();
        /// <summary>
        /// Maps a page number string to the local path of that page's downloaded template image.
        /// InitFrame looks frames up here by PageNo, so this must be filled first.
        /// </summary>
        private Dictionary<string, string> _dicTplImg = new Dictionary<string, string>();
        private Dictionary<string, tbStudentInfo> _lsStudentInfo = new Dictionary<string, tbStudentInfo>();
        /// <summary>
        /// One picture box per template page number, created in InitTmplImg. InitOmrList later
        /// swaps scanned page images into these boxes.
        /// </summary>
        private Dictionary<string, System.Windows.Forms.PictureBox> _lsPictureBox = new Dictionary<string, System.Windows.Forms.PictureBox>();
        /// <summary>
        /// One tab per template page number. Add throws if two template images share a PageNo.
        /// </summary>
        private Dictionary<string, TabPage> _lsXtraTabPage = new Dictionary<string, TabPage>();
        private ConcurrentDictionary<string, Dictionary<string, string>> _dicStr = new ConcurrentDictionary<string, Dictionary<string, string>>();
        /// <summary>
        /// Keyed by QuestionsID. Its enumeration order decides the order of the question columns in
        /// the grid.
        /// </summary>
        private Dictionary<string, tbObjectiveQuestions> _dicObjectiveQuestions = new Dictionary<string, tbObjectiveQuestions>();
        private Dictionary<string, tbSubjectiveDetail> _dicSubjectiveDetails = new Dictionary<string, tbSubjectiveDetail>();
        private List<tbTplImg> lsTplImg = new List<tbTplImg>();
        private List<tbFrame> lsFrame = new List<tbFrame>();
        private List<string> lsCode = new List<string>();
        /// <summary>
        /// Page number to a clone of the template Mat. The clone stays usable after the downloaded
        /// Mat is disposed.
        /// </summary>
        private Dictionary<string, Mat> _tplImages = new Dictionary<string, Mat>();
        /// <summary>
        /// Recognition results per paper. RecognitionRate counts every entry here.
        /// </summary>
        private Dictionary<string, List<OmrResultEntity>> paperOmrResault = new Dictionary<string, List<OmrResultEntity>>();
        private tbScanGeneralInfo scanGeneralInfo = new tbScanGeneralInfo();
        private Dictionary<string, TabPage> _dicTabPages = new Dictionary<string, TabPage>();
        /// <summary>
        /// Result grid with one row per paper, using full-row single selection.
        /// </summary>
        private DataGridView _dgvOmrList = new DataGridView()
        {
            Dock = DockStyle.Fill,
            AllowUserToAddRows = false,
            AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.DisplayedCells,
            BackgroundColor = Color.White,
            ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize,
            MultiSelect = false,
            SelectionMode = DataGridViewSelectionMode.FullRowSelect
        };
        /// <summary>
        /// The splitter distance set here is replaced by 500 in InitSplitContainer.
        /// </summary>
        private SplitContainer _splitContainer = new SplitContainer()
        {
            Dock = DockStyle.Fill,
            SplitterDistance = 394,
            SplitterWidth = 8,
            FixedPanel = FixedPanel.None
        };
        /// <summary>
        /// Holds one tab per template page, each wrapping a picture box.
        /// </summary>
        private TabControl _tabPaperPage = new TabControl() { Dock = DockStyle.Fill };
        private Dictionary<string, tbStudentTestNo> _dicStudentTestNo = new Dictionary<string, tbStudentTestNo>();
        private Dictionary<string, tbScanPageItem> _dicScanPageItem = new Dictionary<string, tbScanPageItem>();
        /// <summary>
        /// Paper IDs that already have a grid row. AddDgvRecResult checks this so each paper is
        /// added once.
        /// </summary>
        private Dictionary<string, string> _dgvOmrExit = new Dictionary<string, string>();

        public string CourseCode { get => _courseCode; set => _courseCode = value; }
        public RecOmr.RecOmr RecOmrObject { get => _recOmrObject; set => _recOmrObject = value; }
        public string ExamCourseId { get => _examCourseId; set => _examCourseId = value; }
        public string CourseName { get => _courseName; set => _courseName = value; }
        public tbCourse Course { get => _course; set => _course = value; }
        public int IsTmpl { get => _isTmpl; set => _isTmpl = value; }

        public Dictionary<RecOmrType, int> RecPra { get => _recPra; set => _recPra = value; }
        //考号扫描枪的扫描结果
        public ConcurrentDictionary<string, tbStudentTestNo> LsStudentTestNo { get => lStudentTestNo; set => lStudentTestNo = value; }
        //图片扫描队列
        public ConcurrentDictionary<string, tbScanPageItem> LsScanPageItem { get => lsScanPageItem; set => lsScanPageItem = value; }

        public List<tbScanOption> LsScanOption { get => lsScanOption; set => lsScanOption = value; }
        public Dictionary<string, string> DicTplImg { get => _dicTplImg; set => _dicTplImg = value; }
        //学生信息队列
        public Dictionary<string, tbStudentInfo> LsStudentInfo { get => _lsStudentInfo; set => _lsStudentInfo = value; }
        //图片排列队列
        public Dictionary<string, System.Windows.Forms.PictureBox> LsPictureBox { get => _lsPictureBox; set => _lsPictureBox = value; }
        //页面tabs
        public Dictionary<string, TabPage> LsXtraTabPage { get => _lsXtraTabPage; set => _lsXtraTabPage = value; }

        public ConcurrentDictionary<string, Dictionary<string, string>> DicStr { get => _dicStr; set => _dicStr = value; }
        //题目信息队列
        public Dictionary<string, tbObjectiveQuestions> DicObjectiveQuestions { get => _dicObjectiveQuestions; set => _dicObjectiveQuestions = value; }

        public Dictionary<string, tbSubjectiveDetail> DicSubjectiveDetails { get => _dicSubjectiveDetails; set => _dicSubjectiveDetails = value; }
        //模板图片集合
        public List<tbTplImg> LsTplImg { get => lsTplImg; set => lsTplImg = value; }
        //模板框
        public List<tbFrame> LsFrame { get => lsFrame; set => lsFrame = value; }
        //条码识别有问题的试卷队列
        public List<string> LsCode { get => lsCode; set => lsCode = value; }
        //试卷识别结果
        public Dictionary<string, List<OmrResultEntity>> PaperOmrResault { get => paperOmrResault; set => paperOmrResault = value; }
        public string BatchId { get => _BatchId; set => _BatchId = value; }
        internal tbScanGeneralInfo ScanGeneralInfo { get => scanGeneralInfo; set => scanGeneralInfo = value; }
        public string ImgPathBase { get => _imgPathBase; set => _imgPathBase = value; }
        public Dictionary<string, Mat> TplImages { get => _tplImages; set => _tplImages = value; }
        public tbFrame BarCodeFrame { get => _barCodeFrame; set => _barCodeFrame = value; }
        public Dictionary<string, TabPage> DicTabPages { get => _dicTabPages; set => _dicTabPages = value; }
        public IContainer Container { get => _container; set => _container = value; }
        public double OmrRecRate { get => _omrRecRate; set => _omrRecRate = value; }
        public DataGridView DgvOmrList { get => _dgvOmrList; set => _dgvOmrList = value; }
        public SplitContainer SplitContainer { get => _splitContainer; set => _splitContainer = value; }
        public TabControl TabPaperPage { get => _tabPaperPage; set => _tabPaperPage = value; }
        /// <summary>
        /// Builds a new dictionary on every get, keyed by PaperId. ToDictionary throws if two
        /// entries share a PaperId, and edits to the returned dictionary do not reach
        /// LsStudentTestNo.
        /// </summary>
        public Dictionary<string, tbStudentTestNo> DicStudentTestNo { get => lStudentTestNo.Values.ToDictionary(key => key.PaperId, value => value); }
        /// <summary>
        /// Rebuilt on every get, keyed by PageId. A duplicate PageId among the queued pages makes
        /// ToDictionary throw.
        /// </summary>
        public Dictionary<string, tbScanPageItem> DicScanPageItem { get => lsScanPageItem.Values.ToDictionary(key => key.PageId, value => value); }
        public Dictionary<string, string> DgvOmrExit { get => _dgvOmrExit; set => _dgvOmrExit = value; }
        #endregion
        public ScanPaper(string examCourseID, IContainer container)
        {
            Stopwatch sw = new();

            sw.Start();

            // A blank or whitespace-only ID skips all server loading, leaving only the empty grid
            // and the split layout.
            if (examCourseID.Trim().Length > 0)
            {
                // Stored upper-cased, and every API query below uses this form.
                ExamCourseId = examCourseID.ToUpper();


                _container = container;

                // Order matters here. InitQuestions fills recTplObject and the question
                // dictionary, InitTempleInfo passes recTplObject to the reader, and
                // InitDataGridView builds one column per loaded question.
                InitStudentInfo();
                sw.Restart();
                InitQuestions();
                sw.Restart();
                InitSubjectiveDetail();
                sw.Restart();
                InitTempleInfo();
                sw.Restart();

                InitDataGridView();
                sw.Stop();
                InitSplitContainer();
            }
            else
            {
                // With no exam course loaded, the grid has only the TestNo and PaperID columns.
                InitDataGridView();
                sw.Stop();
                InitSplitContainer();
            }
        }

        public void InitScanGeneralInfo()
        {
            try
            {
                // Every API response is wrapped in retMsg: RetCode 0 means success, and Result
                // carries the payload JSON.
                retMsg result = TxtToJson.GetModel<retMsg>(HttpClientJson.SendByHttpClienttoApi($"api/scn/GetScanGeneralInfo?examCouseId={ExamCourseId}"));

                // A nonzero RetCode or an empty Result leaves the previous scanGeneralInfo in
                // place without reporting anything.
                if (result.RetCode == 0)
                {
                    if (!string.IsNullOrEmpty(result.Result.ToString()))
                    {
                        scanGeneralInfo = TxtToJson.GetModel<tbScanGeneralInfo>(result.Result.ToString());
                    }
                }
            }
            catch (Exception ee)
            {
                throw ee;
            }
        }
        //读取答题卡的信息
        public void InitStudentInfo()
        {
            try
            {
                retMsg result = TxtToJson.GetModel<retMsg>(HttpClientJson.SendByHttpClienttoApi($"api/scn/GetStudentInfos?examCouseId={ExamCourseId}"));
                //添加错误判断
                if (result.RetCode == 0)
                {
                    // Keyed by TestNo. A repeated test number makes ToDictionary throw, and the
                    // catch passes that on to the caller.
                    LsStudentInfo = TxtToJson.GetListModel<tbStudentInfo>(result.Result.ToString()).ToDictionary(key => key.TestNo, value => value);
                }
                else
                {
                    // A failed student call throws, which ends the constructor before any of the
                    // later loaders run.
                    throw new Exception("API错误：" + result.Msg);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        //读取试卷结构
        public void InitQuestions()
        {
            try
            {
                retMsg result = TxtToJson.GetModel<retMsg>(HttpClientJson.SendByHttpClienttoApi($"api/tpl/GetObjectiveQuestionsByExamCourseId?examCourseId={ExamCourseId}"));

                // A nonzero RetCode or an empty Result leaves both the question dictionary and
                // recTplObject unchanged, with no error raised.
                if (result.RetCode == 0)
                {
                    if (!string.IsNullOrEmpty(result.Result.ToString()))
                    {
                        DicObjectiveQuestions = TxtToJson.GetListModel<tbObjectiveQuestions>(result.Result.ToString()).ToDictionary(key => key.QuestionsID, value => value);

                        // Each question is copied into the reader's shape. ANSWERS, FULL_SCORE,
                        // MARK_TYPE and SCORE are left blank or zero, so only layout and identity
                        // fields reach the reader.
                        foreach (tbObjectiveQuestions objectiveQuestions in DicObjectiveQuestions.Values)
                        {
                            T_TPL_OBJECTIVE_QUESTIONS recptObjectiveQuestions = new T_TPL_OBJECTIVE_QUESTIONS()
                            {
                                ANSWERS = "",
                                FULL_SCORE = "",
                                MARK_TYPE = 0,
                                SCORE = 0,
                                EXAM_COURSE_ID = objectiveQuestions.ExamCourseId,
                                FRAME_ID = objectiveQuestions.FrameId,
                                IS_FRAME = objectiveQuestions.IsFrame,
                                IS_VERTICAL = objectiveQuestions.IsVertical,
                                OPTION_COUNT = objectiveQuestions.OptionCount,
                                PAGE_NO = objectiveQuestions.PageNo,
                                QUESTIONS_ID = objectiveQuestions.QuestionsID,
                                QUESTIONS_NAME = objectiveQuestions.QuestionsName,
                                SERIAL_NO = objectiveQuestions.SerialNo,
                                VALUE_TYPE = objectiveQuestions.ValueType
                            };
                            // Appends to recTplObject; nothing here clears the list first, so each
                            // call adds every question again.
                            recTplObject.Add(recptObjectiveQuestions);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public void InitSubjectiveDetail()
        {
            try
            {
                retMsg result = TxtToJson.GetModel<retMsg>(HttpClientJson.SendByHttpClienttoApi($"api/tpl/GetSubjectiveDetailByExamCourseId?examCourseId={ExamCourseId}"));

                if (result.RetCode == 0)
                {
                    if (!string.IsNullOrEmpty(result.Result.ToString()))
                    {
                        // Keyed by QuestionsId. As with questions, a failed or empty response
                        // quietly keeps the previous dictionary.
                        DicSubjectiveDetails = TxtToJson.GetListModel<tbSubjectiveDetail>(result.Result.ToString()).ToDictionary(key => key.QuestionsId, value => value);
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// 读取模板信息（题目，模板框，模板图片）
        /// </summary>
        public void InitTempleInfo()
        {
            try
            {
                retMsg result = TxtToJson.GetModel<retMsg>(HttpClientJson.SendByHttpClienttoApi($"api/tpl/GetTempleByExamCourseId?examCourseId={ExamCourseId}"));
                if (result.RetCode == 0)
                {
                    // tbTplInfo carries both the template image list and the FrameBase frame JSON.
                    // InitTmplImg must run before InitFrame, because InitFrame reads each frame's
                    // template path from DicTplImg. ReadTplInfo then receives these frames
                    // together with the questions from InitQuestions.
                    tbTplInfo tplInfo = TxtToJson.GetModel<tbTplInfo>(result.Result.ToString());
                    //下载模板图片
                    InitTmplImg(tplInfo);
                    //添加框
                    InitFrame(tplInfo.FrameBase.ToString());
                    //添加题目信息
                    _recOmrObject.ReadTplInfo(recFrames, recTplObject);


                }
                else
                {
                    // A nonzero RetCode throws here, so construction stops when the template
                    // cannot be read.
                    throw new Exception($"API错误{result.Msg}");
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }

        }
        /// <summary>
        ///读取模板图片
        /// </summary>
        /// <param name="mTplInfo"></param>

        public void InitTmplImg(tbTplInfo mTplInfo)
        {
            // An empty image list does nothing and leaves DicTplImg empty. InitFrame's lookup for
            // any frame would then throw KeyNotFoundException.
            if (!string.IsNullOrEmpty(mTplInfo.TmplImgePath.ToString()))
            {
                try
                {

                    lsTplImg = TxtToJson.GetListModel<tbTplImg>(mTplInfo.TmplImgePath.ToString());//图片路径
                    // For each page, this builds a tab with a scrolling panel and a zoomed picture
                    // box, then downloads, saves and shows the template image. PageNo is the key
                    // into LsXtraTabPage, LsPictureBox, DicTplImg and TplImages, so a repeated
                    // PageNo makes Add throw.
                    lsTplImg.ForEach(mTplImg =>
                    {
                        #region 添加页面，展示图片的面板pictureBox
                        TabPage xtraTabPage = new TabPage();
                        // The tab's Name holds the image's PathId, while its text shows the page
                        // number.
                        xtraTabPage.Name = mTplImg.PathId;
                        xtraTabPage.Text = "第" + mTplImg.PageNo + "页";
                        LsXtraTabPage.Add(mTplImg.PageNo, xtraTabPage);

                        Panel panel = new Panel();
                        panel.AutoScroll = true;
                        panel.Dock = System.Windows.Forms.DockStyle.Fill;
                        xtraTabPage.Controls.Add(panel);
                        TabPaperPage.TabPages.Add(xtraTabPage);

                        var mPictureBox = new System.Windows.Forms.PictureBox();
                        panel.Controls.Add(mPictureBox);
                        mPictureBox.SizeMode = PictureBoxSizeMode.Zoom;
                        mPictureBox.Location = new System.Drawing.Point(0, 0);
                        mPictureBox.Dock = DockStyle.Fill;

                        LsPictureBox.Add(mTplImg.PageNo, mPictureBox);
                        #endregion

                        #region 加载模板图,下载并存储

                        // Images are saved in a TplImg folder under ImgPathBase, created on first
                        // use. The folder name is appended with its own leading backslash.
                        string mImgPath = ImgPathBase + "\\TplImg\\";
                        if (!Directory.Exists(mImgPath))
                        {
                            Directory.CreateDirectory(mImgPath);
                        }

                        // The image is fetched from the svrPath setting plus the GetTmplImg
                        // endpoint, using the template PathId and page number.
                        Mat m = ImageImp.ReadPaperImg(AppSetingFun.GetAppConfig("svrPath") + "/api/tpl/GetTmplImg?id=" + mTplImg.PathId + "&pageNo=" + mTplImg.PageNo);    //读取模板图片 mat
                        if (m != null)
                        {
                            // The file is named after TmplPath's file name only. Two pages whose
                            // TmplPath ends in the same name write to the same file.
                            m.ImWrite(mImgPath + Path.GetFileName(mTplImg.TmplPath));
                            DicTplImg.Add(mTplImg.PageNo, mImgPath + Path.GetFileName(mTplImg.TmplPath));//模板图片下载路径
                            // A clone is kept in TplImages because m is disposed just after it is
                            // displayed.
                            TplImages.Add(mTplImg.PageNo, m.Clone());
                            mPictureBox.Image = BitmapConverter.ToBitmap(m); //显示模板图片
                            m.Dispose();
                            GetFrameListByPageNo(mPictureBox, int.Parse(mTplImg.PageNo));
                        }
                        else
                        {

                            // A failed download stops the loop. Tabs for earlier pages stay in
                            // place, and the exception ends InitTempleInfo.
                            throw new Exception("模板下载失败！");
                        }
                        #endregion
                    });
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
        }

        private void GetFrameListByPageNo(System.Windows.Forms.PictureBox dr, int PageNo)
        {
        }
        public void InitFrame(string strJson)
        {

            // An empty frame JSON leaves lsFrame and recFrames unchanged.
            if (!string.IsNullOrEmpty(strJson))
            {
                try
                {
                    lsFrame = TxtToJson.GetListModel<tbFrame>(strJson);
                    if (lsFrame.Count > 0)
                    {
                        // The first frame with FrameType 4 becomes BarCodeFrame. If none is found,
                        // a message box is shown and loading continues.
                        this.BarCodeFrame = lsFrame.Find(n => n.FrameType.Equals(4));
                        if (BarCodeFrame == null)
                        {

                            MessageBox.Show("未检测到考号区域，模板还未制作完毕！");
                        }


                        // Each frame is copied into the reader's T_TPL_FRAME shape, with Setting
                        // stored as its string form.
                        lsFrame.ForEach(frame =>
                        {

                            T_TPL_FRAME recFrame = new T_TPL_FRAME();

                            recFrame.EXAM_COURSE_ID = frame.ExamCourseId;
                            recFrame.FRAME_ID = frame.FrameID;
                            recFrame.FRAME_NAME = frame.FrameName;
                            recFrame.FRAME_TYPE = frame.FrameType;
                            recFrame.HEIGHT = frame.Height;
                            recFrame.PAGE_NO = frame.PageNo;
                            recFrame.SERIAL_NO = frame.SerialNo;
                            recFrame.SETTING = frame.Setting.ToString();
                            recFrame.WIDTH = frame.Width;
                            recFrame.X = frame.X;
                            recFrame.Y = frame.Y;
                            // The frame's page must already have a downloaded template. A page
                            // missing from DicTplImg throws KeyNotFoundException and ends template
                            // loading.
                            recFrame.TPL_PATH = DicTplImg[frame.PageNo.ToString()];
                            recFrames.Add(recFrame);


                        });
                    }
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
        }
        public void InitDataGridView()
        {
            #region 初始化识别图片列表
            // RowPostPaint numbers the row headers, and RowStateChanged loads a newly selected
            // paper's page images. Both handlers are attached again on every call.
            this._dgvOmrList.RowPostPaint += new System.Windows.Forms.DataGridViewRowPostPaintEventHandler(this.dgvRecOmrList_RowPostPaint);
            this._dgvOmrList.RowStateChanged += new System.Windows.Forms.DataGridViewRowStateChangedEventHandler(this.dgvRecOmrList_RowStateChanged);
            //双缓冲
            _dgvOmrList.GetType().GetProperty("DoubleBuffered", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(_dgvOmrList, true, null);

            //添加考号列
            DataGridViewTextBoxColumn colTestNo = new DataGridViewTextBoxColumn();
            colTestNo.Name = "TestNo";
            colTestNo.DataPropertyName = "TestNo";
            colTestNo.HeaderText = "考号";
            colTestNo.SortMode = DataGridViewColumnSortMode.NotSortable;
            DataGridViewTextBoxColumn colPaperID = new DataGridViewTextBoxColumn();
            colPaperID.Name = "PaperID";
            colPaperID.DataPropertyName = "PaperID";
            colPaperID.HeaderText = "试卷ID";
            colPaperID.Visible = false;
            colPaperID.SortMode = DataGridViewColumnSortMode.NotSortable;
            // The hidden PaperID column must stay second. FindAndSelectedDgvRecOmrRow reads
            // Cells[1], and the row handler reads it by name.
            _dgvOmrList.Columns.Add(colTestNo);
            _dgvOmrList.Columns.Add(colPaperID);

            //添加识别列 
            foreach (tbObjectiveQuestions mTbObjectiveQuestions in _dicObjectiveQuestions.Values)
            {
                // Adds one column per objective question, named by QuestionsName, in dictionary
                // order. AddDgvRecResult fills these columns by position, so results must arrive
                // in the same order.
                DataGridViewTextBoxColumn col = new DataGridViewTextBoxColumn();
                col.Name = mTbObjectiveQuestions.QuestionsName;
                col.DataPropertyName = mTbObjectiveQuestions.QuestionsName;
                col.HeaderText = mTbObjectiveQuestions.QuestionsName;
                col.SortMode = DataGridViewColumnSortMode.NotSortable;
                _dgvOmrList.Columns.Add(col);
            }
            #endregion
        }

        public void InitSplitContainer()
        {

            //左侧表格
            this._splitContainer.Panel1.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this._splitContainer.Panel2.RightToLeft = System.Windows.Forms.RightToLeft.No;
            // The grid goes in Panel1 and the page tabs in Panel2. The splitter distance set next
            // replaces the 394 from the field initializer.
            this._splitContainer.Panel1.Controls.Add(this._dgvOmrList);

            this._splitContainer.Panel2.Controls.Add(this.TabPaperPage);
            //右侧图片
            this._splitContainer.SplitterDistance = 500;
        }
        //datagridview 多列分行显示图片条码
        private void dgvRecOmrList_RowPostPaint(object sender, System.Windows.Forms.DataGridViewRowPostPaintEventArgs e)
        {
            // Uses the row header area minus 4 pixels and draws the 1-based row position centred,
            // so the top row shows 1. Because TopDataGridView moves new rows to the top, the
            // number reflects the row's position, not its arrival order.
            System.Drawing.Rectangle rectangle = new System.Drawing.Rectangle(e.RowBounds.Location.X, e.RowBounds.Location.Y, this._dgvOmrList.RowHeadersWidth - 4, e.RowBounds.Height);
            System.Windows.Forms.TextRenderer.DrawText(e.Graphics, (e.RowIndex + 1).ToString(), this._dgvOmrList.RowHeadersDefaultCellStyle.Font, rectangle, this._dgvOmrList.RowHeadersDefaultCellStyle.ForeColor, TextFormatFlags.VerticalCenter | TextFormatFlags.HorizontalCenter);
        }

        private void dgvRecOmrList_RowStateChanged(object sender, System.Windows.Forms.DataGridViewRowStateChangedEventArgs e)
        {
            try
            {
                //选择某一行，把图片加入图像区
                if (e.StateChanged.HasFlag(System.Windows.Forms.DataGridViewElementStates.Selected))
                {
                    int rowIndex = e.Row.Index;
                    DataGridViewRow gridViewRow = this._dgvOmrList.Rows[rowIndex];
                    // An empty PaperID cell becomes an empty string. InitOmrList skips pages
                    // without a PaperId, so nothing is loaded in that case.
                    string paperId = gridViewRow.Cells["PaperID"].Value == null ? "" : gridViewRow.Cells["PaperID"].Value.ToString();

                    InitOmrList(paperId);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        private void InitOmrList(string name)
        {
            try
            {
                // Works on a snapshot of the queued pages, so pages added during the loop are not
                // seen.
                lsScanPageItem.Values.ToList().ForEach(mScanPageItem =>
                   {
                       // Each page of the matching paper replaces the image in the picture box for
                       // its PageNo. A PageNo with no template tab throws KeyNotFoundException,
                       // which is caught below.
                       if (!string.IsNullOrEmpty(mScanPageItem.PaperId) && mScanPageItem.PaperId.Equals(name))//如果是相同的试卷，则加在相同的tabs中
                       {
                           // FileShare.ReadWrite allows opening an image another writer still has
                           // open. The picture box gets a copy of the page, so the stream can be
                           // closed, and the image it showed before is released.
                           using (System.IO.FileStream fs = new System.IO.FileStream(mScanPageItem.ImageName, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.ReadWrite))
                           using (Bitmap bmp = new Bitmap(fs))
                           {
                               LsPictureBox[mScanPageItem.PageNo.ToString()].Image?.Dispose();
                               LsPictureBox[mScanPageItem.PageNo.ToString()].Image = new Bitmap(bmp);
                           }
                       }
                   });

            }
            catch (Exception ex)
            {
                // Errors are logged and shown to the user rather than rethrown, so a missing or
                // unreadable file does not escape the grid event.
                LogHelper.ErrorLog(null, ex);
                MessageBox.Show(ex.Message);
            }

        }
        public void FindAndSelectedDgvRecOmrRow(string paperID)
        {
            int index = -1;
            // The loop keeps the last match. If nothing matches, no row is selected.
            for (int i = 0; i < _dgvOmrList.Rows.Count; i++)
            {

                // Compares against column 1, the hidden PaperID column.
                if (_dgvOmrList.Rows[i].Cells[1].Value != null && _dgvOmrList.Rows[i].Cells[1].Value.ToString().Equals(paperID))
                {
                    index = i;
                }
            }
            if (index >= 0)
            {
                // Setting Selected raises RowStateChanged, which loads that paper's page images
                // into the picture boxes.
                _dgvOmrList.Rows[index].Selected = true;
            }
        }

        public void AddDgvRecResult(string testNo, List<OmrResultEntity> paperOmr, string paperID)
        {
            try
            {
                // A paper already in DgvOmrExit is ignored, so repeated calls add no second row.
                if (DgvOmrExit.ContainsKey(paperID))
                {
                    return;
                }
                // Row values follow column order: TestNo, then PaperID, then each result's Omr in
                // list order.
                List<string> lsStr = new List<string>();
                lsStr.Add(testNo);
                lsStr.Add(paperID);
                foreach (OmrResultEntity omr in paperOmr)
                {
                    lsStr.Add(omr.Omr);
                }
                int i = _dgvOmrList.Rows.Add(lsStr.ToArray());

                foreach (DataGridViewCell cell in _dgvOmrList.Rows[i].Cells)
                {
                    // A cell left empty, for example when paperOmr has fewer entries than there are
                    // question columns, is coloured as recognised.
                    if (Convert.ToString(cell.Value) == "#")
                    {
                        // A "#" cell is highlighted, matching how RecognitionRate counts "#" as a
                        // failed mark. The TestNo and PaperID cells are styled by the same test.
                        cell.Style.BackColor = Color.Pink;
                        cell.Style.ForeColor = Color.Red;
                    }
                    else
                    {
                        cell.Style.BackColor = Color.LightBlue;
                        cell.Style.ForeColor = Color.Green;
                    }
                }

                // Moves the new row to the top so the newest paper shows first. DgvOmrExit is
                // updated only after the row is in place, so an earlier exception leaves the paper
                // free to be added again.
                TopDataGridView(_dgvOmrList, i);
                DgvOmrExit.Add(paperID, paperID);
                // Recomputes OmrRecRate from PaperOmrResault, not from the grid, so the rate
                // covers only results stored there.
                RecognitionRate();

            }
            catch (Exception ex)
            {
                // Failures are only logged, so the caller is not told that the row was not added.
                LogHelper.ErrorLog(null, ex);
            }
        }
        //识别率统计
        public double RecognitionRate()
        {
            double recRate = 0;

            int errRec = 0; //识别成异常的
            int ObjRec = 0;
            foreach (KeyValuePair<string, List<OmrResultEntity>> rs in paperOmrResault)
            {
                errRec += rs.Value.Where(it => it.Omr == "#" || it.Omr == "").ToList().Count; //统计错误识别数
                ObjRec += rs.Value.Count;//统计需要识别的总数
            }
            // Each OmrResultEntity counts as one mark to recognize, and a mark whose Omr is "#" or
            // empty counts as failed. Example: 3 papers of 20 marks with 6 failures give (60 - 6)
            // / 60.0 * 100 = 90.0. The * 1.0d forces floating-point division. With no results at
            // all, ObjRec is 0 and the rate stays 0.
            if (ObjRec > 0)
            {
                recRate = (ObjRec - errRec) / (ObjRec * 1.0d) * 100.0d;//正确识别率
            }
            // The rate is stored in OmrRecRate for other code and also returned.
            OmrRecRate = recRate;

            return recRate;
        }
        public static void TopDataGridView(DataGridView dataGridView, int rowIndex)
        {
            try
            {
                // Row 0 is already at the top, so it is left where it is.
                if (rowIndex > 0)
                {
                    DataGridViewRow dataGridViewRow = dataGridView.Rows[rowIndex];
                    // Removing and then inserting at index 0 moves the same row object, so its
                    // values and cell styles travel with it.
                    dataGridView.Rows.RemoveAt(rowIndex);
                    dataGridView.Rows.Insert(0, dataGridViewRow);

                }

            }
            catch (Exception ex)
            {
                // Errors are shown in a message box rather than thrown to the caller.
                System.Windows.Forms.MessageBox.Show(ex.ToString());
            }
        }
    }
}
