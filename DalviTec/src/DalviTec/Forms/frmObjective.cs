/*
 * Edits the objective-question (OMR) layout of one answer-sheet page: the lists held by
 * drawRectangle1 are filled from the frame's saved JSON on load, extended as the user draws
 * groups, and serialized back into _Frame.Setting on every save. Drawing a group is a loop:
 * button18 switches draw mode on, timer1 polls until drawRectangle1.isDraw turns false, then
 * frmObjectiveGrp is shown and its questions are turned into a group, question rows, shared
 * columns and option rectangles. Delete and clear call the server first and change the local lists
 * only after it reports success, then save again. Holding Ctrl pauses synchronized moving; arrow
 * keys move the selection; right-clicking a group offers a value-type menu.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;
using System.Data;
using System.Configuration;

using CutImage;
using System.ComponentModel;
using DalviTec.Models;
using DalviTec.Units;

namespace DalviTec.Forms
{
    public partial class frmObjective : Form
    {
        /// <summary>
        /// Frame being edited; it must be set before the form loads, since Load reads its Setting
        /// and copies ExamCourseId, and saveFrameSetting overwrites Setting and posts the frame
        /// back.
        /// </summary>
        public tbFrame _Frame;
        /// <summary>
        /// Page image assigned to drawRectangle1 in Load; it must be set before the form is shown.
        /// </summary>
        public Image image;

        /// <summary>
        /// Questions of the most recently confirmed group, replaced by frmObjectiveGrp's dictionary
        /// each time a group is accepted; addObjectQuts reads names, serial numbers and option
        /// counts from it.
        /// </summary>
        public Dictionary<string, tbObjectiveQuestions> dicObjectiveQuestions = new Dictionary<string, tbObjectiveQuestions>();
        public List<string> lsObjectQutsGuid = new List<string>();

        /// <summary>
        /// Source of the "please wait" workers used around loading and saving; each GetWorker call
        /// returns a new worker that is stopped with CancelAsync.
        /// </summary>
        DalviTec.Units.WaitWork ww = new DalviTec.Units.WaitWork();
        /// <summary>
        /// Holds whichever wait worker is current; Load and saveFrameSetting both reassign it.
        /// </summary>
        private BackgroundWorker worker;
        /// <summary>
        /// One group dialog reused for every drawn group; Load gives it the frame and exam course,
        /// and timer1_Tick resets its list and counts before each ShowDialog.
        /// </summary>
        frmObjectiveGrp _frm = new frmObjectiveGrp();
        private ToolTip ttpSettings = new ToolTip();            //建立气泡提示框

        public frmObjective()
        {
            InitializeComponent();
        }

        private void frmObjective_Load(object sender, EventArgs e)
        {
            // The wait indicator runs while the saved layout is parsed and is cancelled near the
            // end of Load.
            worker = ww.GetWorker("正在加载模板信息...");
            worker.RunWorkerAsync();
            lblSyncModel.Text = "";
            drawRectangle1.Image = image;
            drawRectangle1.flag = "OMR";
            // Setting holds a tbFrameSetting whose four list members are themselves JSON strings
            // (saveFrameSetting nests them that way), so each list needs a second parse below.
            if (!string.IsNullOrEmpty(_Frame.Setting.ToString()))
            {
                tbFrameSetting model = TxtToJson.GetModel<tbFrameSetting>(_Frame.Setting.ToString());
                if (model != null)
                {
                    drawRectangle1.lsObjectiveGrp = TxtToJson.GetListModel<tbObjectiveGrp>(model.lsObjectiveGrp.ToString());
                    drawRectangle1.lsObjectQuts = TxtToJson.GetListModel<tbObjectQuts>(model.lsObjectQuts.ToString());
                    drawRectangle1.lsOption = TxtToJson.GetListModel<tbOption>(model.lsOption.ToString());
                    drawRectangle1.lsCols = TxtToJson.GetListModel<tbCols>(model.lsCols.ToString());
                    // Builds the on-screen rectangles from the four lists just assigned, so it has
                    // to come after all of them are set.
                    drawRectangle1.AddRect();
                }
            }
           
            _frm.ExamCourseId = _Frame.ExamCourseId;
            _frm._Frame = _Frame;
            // Hooks the value-type menu items; it runs once per form load, and running it again
            // would attach the handler twice.
            RegistClickEvent();
            worker.CancelAsync();
            this.Activate();
            ttpSettings.InitialDelay = 200;   //提示窗口首次出现的速度快慢
            ttpSettings.AutoPopDelay = 10000; //提示窗口持续的时间
            ttpSettings.ReshowDelay = 200;    //提示窗口切换时间
            ttpSettings.ShowAlways = true;    //是否总是显示 TTP
            ttpSettings.IsBalloon = true;     //IsBalloon 表示是否是气泡， true 是气泡 false 是矩形
            ttpSettings.SetToolTip(this.chkNewDraw, "勾上情况下表示画选项框时启用新选项框识别，去掉后使用原始选项框识别");
        }

        /// <summary>
        /// Adds a group record for a newly drawn rectangle and returns the id it was given. Name
        /// and SerialNo take the highest existing SerialNo plus one, so gaps are not reused: groups
        /// numbered 1 and 3 give "组4" with SerialNo 4, and an empty list gives "组1" with SerialNo
        /// 1. OptionCount starts at 0.
        /// </summary>
        private string addObjectiveGrp(string grpId, Rectangle rect)
        {
            tbObjectiveGrp model = new tbObjectiveGrp();
            model.grpID = grpId;
            model.grpName = drawRectangle1.lsObjectiveGrp.Count > 0 ? "组" + (drawRectangle1.lsObjectiveGrp.Max(n => n.SerialNo) + 1).ToString() : "组1";
            model.SerialNo = drawRectangle1.lsObjectiveGrp.Count > 0 ? drawRectangle1.lsObjectiveGrp.Max(n => n.SerialNo) + 1 : 1;
            model.ExamCourseId = _Frame.ExamCourseId;
            model.PageNo = _Frame.PageNo;
            model.X = rect.X;
            model.Y = rect.Y;
            model.Width = rect.Width;
            model.Height = rect.Height;
            model.OptionCount = 0;
            drawRectangle1.lsObjectiveGrp.Add(model);
            return grpId;
        }

        /// <summary>
        /// Adds one question row to group grpID. No is the 1-based position of the question in the
        /// group, and lsY holds known row positions along the layout axis. With IsVertical 0 the
        /// row sits at X 10 and its Y comes from lsY; otherwise Y is 10 and X comes from lsY. Past
        /// the end of lsY positions continue at 50-pixel steps: lsY = [40, 90, 140] and No = 5
        /// gives 140 + 50 × 2 = 240, No = 2 gives 90, and an empty list gives 50 × No. QuestionsID
        /// must be a key of dicObjectiveQuestions or the lookups below throw.
        /// </summary>
        private string addObjectQuts(string grpID, string QuestionsID, List<int> lsY, int No, int IsVertical)
        {
            tbObjectQuts model = new tbObjectQuts();
            if (drawRectangle1.lsObjectQuts.Count > 0)
            {
                var iCount = drawRectangle1.lsObjectQuts.Count(n => n.grpID.Equals(grpID));
            }
            model.QuestionsID = QuestionsID;
            model.grpID = grpID;
            model.QuestionsName = dicObjectiveQuestions[QuestionsID].QuestionsName;
            model.SerialNo = dicObjectiveQuestions[QuestionsID].SerialNo;
            model.PageNo = _Frame.PageNo;
            model.OptionCount = dicObjectiveQuestions[QuestionsID].OptionCount;
            model.IsVertical = IsVertical;
            if (IsVertical.Equals(0))
            {
                model.X = 10;
                if (lsY.Count > 0)
                {
                    model.Y = No > lsY.Count ? (lsY[lsY.Count - 1] + 50 * (No - lsY.Count)) : lsY[No - 1];
                }
                else
                {
                    model.Y = 50 * No;
                }
            }
            else
            {
                model.Y = 10;
                if (lsY.Count > 0)
                {
                    model.X = No > lsY.Count ? (lsY[lsY.Count - 1] + 50 * (No - lsY.Count)) : lsY[No - 1];
                }
                else
                {
                    model.X = 50 * No;
                }
            }
            drawRectangle1.lsObjectQuts.Add(model);
            return QuestionsID;
        }

        /// <summary>
        /// Adds the next column (answer-choice position) of group grpID and returns its new
        /// 32-character upper-case id. SerialNo is the highest SerialNo among this group's columns
        /// plus one, and isFirst marks serial 1. The column's position is taken from lsX[SerialNo -
        /// 1], or extrapolated in 50-pixel steps: lsX = [30, 80] and SerialNo 4 gives 80 + 50 × 2 =
        /// 180; an empty list gives 50 × SerialNo. The horizontal layout fixes Y at 10 and sets X;
        /// the vertical layout swaps them.
        /// </summary>
        private string addCols(string grpID, List<int> lsX, int IsVertical)
        {
            string colID = Guid.NewGuid().ToString("N").ToUpper();
            tbCols model = new tbCols();
            if (drawRectangle1.lsCols.FindAll(n => n.grpID == grpID).Count > 0)
            {
                drawRectangle1.lsCols.FindAll(n => n.grpID == grpID).Max(n => n.SerialNo);
            }

            model.colID = colID;
            model.grpID = grpID;
            model.SerialNo = drawRectangle1.lsCols.FindAll(n => n.grpID == grpID).Count > 0 ? drawRectangle1.lsCols.FindAll(n => n.grpID == grpID).Max(n => n.SerialNo) + 1 : 1;
            model.isFirst = model.SerialNo.Equals(1) ? 1 : 0;
            model.PageNo = _Frame.PageNo;
            if (IsVertical.Equals(0))
            {
                model.Y = 10;
                if (lsX.Count > 0)
                {
                    model.X = model.SerialNo > lsX.Count ? (lsX[lsX.Count - 1] + 50 * (model.SerialNo - lsX.Count)) : lsX[model.SerialNo - 1];
                }
                else
                {
                    model.X = 50 * model.SerialNo;
                }
            }
            else
            {
                model.X = 10;
                if (lsX.Count > 0)
                {
                    model.Y = model.SerialNo > lsX.Count ? (lsX[lsX.Count - 1] + 50 * (model.SerialNo - lsX.Count)) : lsX[model.SerialNo - 1];
                }
                else
                {
                    model.Y = 50 * model.SerialNo;
                }
            }
            drawRectangle1.lsCols.Add(model);
            return colID;
        }

        /// <summary>
        /// Adds one option box where a question row crosses a column and registers its rectangle in
        /// lsSelectRect under the option's id. The question and column must already be present in
        /// drawRectangle1.dicObjectQuts and dicCols, and the group in dicObjectiveGrp, or the
        /// lookups throw.
        /// </summary>
        private void addOption(string grpID, string questionsID, string colID, Size size, int IsVertical)
        {
            string optionID = Guid.NewGuid().ToString("N").ToUpper();
            tbOption model = new tbOption();
            // Counts this question's earlier options, so only its first option gets isFirst = 1.
            var iCount = drawRectangle1.lsOption.Count > 0 ? drawRectangle1.lsOption.Count(n => n.QuestionsID == questionsID) : 0;

            model.OptionID = optionID;
            // OptionName and SerialNo continue from the highest SerialNo over every option on the
            // page rather than per question: with 12 options already present the next one is "13".
            model.OptionName = drawRectangle1.lsOption.Count > 0 ? (drawRectangle1.lsOption.Max(n => n.SerialNo) + 1).ToString() : "1";
            model.grpID = grpID;
            model.colID = colID;
            model.SerialNo = drawRectangle1.lsOption.Count > 0 ? drawRectangle1.lsOption.Max(n => n.SerialNo) + 1 : 1;
            model.QuestionsID = questionsID;
            model.PageNo = _Frame.PageNo;
            model.isFirst = iCount > 0 ? 0 : 1;
            if (IsVertical.Equals(0))
            {
                model.X = drawRectangle1.dicCols[colID].X;
                model.Y = drawRectangle1.dicObjectQuts[questionsID].Y;
            }
            else
            {
                model.X = drawRectangle1.dicObjectQuts[questionsID].X;
                model.Y = drawRectangle1.dicCols[colID].Y;
            }
            // A non-positive size from drawRectangle1 falls back to a 25 × 17 box.
            model.Width = size.Width > 0 ? size.Width : 25;
            model.Height = size.Height > 0 ? size.Height : 17;

            // The group's rectangle is passed as well, because the option's X/Y are relative
            // positions that RectHelper combines with it.
            drawRectangle1.lsSelectRect.Add(optionID, RectHelper.GetRectByModels(drawRectangle1.dicObjectiveGrp[grpID], model, new Point(0, 0)));
            drawRectangle1.lsOption.Add(model);
        }

        /// <summary>
        /// Returns the id of group GrpUid's column with the given SerialNo, or "" when there is
        /// none; callers treat "" as "create this column". If several columns matched, the last one
        /// enumerated would win.
        /// </summary>
        private string getColsIdByGrpId(string GrpUid, int SerialNo)
        {
            string colsid = "";
            foreach (var model in drawRectangle1.dicCols)
            {
                if (model.Value.grpID.Equals(GrpUid))
                {
                    if (model.Value.SerialNo.Equals(SerialNo))
                    {
                        colsid = model.Key;
                    }
                }
            }
            return colsid;
        }

        //保存按钮点击事件
        private void button1_Click(object sender, EventArgs e)
        {
            // The close prompt appears only when saveFrameSetting reported success; failures have
            // already shown their own message.
            if (saveFrameSetting())
            {
                if (MessageBox.Show("保存成功，是否关闭？", "保存提示", MessageBoxButtons.YesNo).Equals(DialogResult.Yes))
                {
                    this.Close();
                }
            }
        }

        /// <summary>
        /// Serializes the four lists into a nested tbFrameSetting JSON, stores it in _Frame.Setting
        /// and sends the frame, as a one-item list, to api/tpl/CreateFrame. It returns true only
        /// when the reply's Msg is exactly "success". Every path cancels the wait worker and
        /// reactivates the form, so the wait indicator does not stay up after an error.
        /// </summary>
        private bool saveFrameSetting()
        {
            bool bSaveSccess = false;
            worker = ww.GetWorker("正在保存模板信息...");
            worker.RunWorkerAsync();
            tbFrameSetting model = new tbFrameSetting();
            // Each list is serialized on its own and the results are serialized again as one
            // model, which is the shape Load unpacks with two levels of parsing.
            model.lsObjectiveGrp = TxtToJson.GetListJson<tbObjectiveGrp>(drawRectangle1.lsObjectiveGrp);
            model.lsObjectQuts = TxtToJson.GetListJson<tbObjectQuts>(drawRectangle1.lsObjectQuts);
            model.lsOption = TxtToJson.GetListJson<tbOption>(drawRectangle1.lsOption);
            model.lsCols = TxtToJson.GetListJson<tbCols>(drawRectangle1.lsCols);
            _Frame.Setting = TxtToJson.GetJson(model);
            List<tbFrame> lsFrame = new List<tbFrame>();
            lsFrame.Add(_Frame);
            if (lsFrame.Count > 0)
            {
                try
                {
                    retMsg ret = TxtToJson.GetModel<retMsg>(HttpClientJson.SendByFlurlApi("api/tpl/CreateFrame", lsFrame));
                    if (ret.Msg.Equals("success"))
                    {
                        bSaveSccess = true;
                        worker.CancelAsync();
                        this.Activate();
                    }
                    else
                    {
                        worker.CancelAsync();
                        this.Activate();
                        MessageBox.Show(ret.Msg);
                    }
                }
                catch (Exception ex)
                {
                    worker.CancelAsync();
                    this.Activate();
                    MessageBox.Show(ex.Message);
                }
            }
            return bSaveSccess;
        }

        /// <summary>
        /// Deletes the group whose id is in drawRectangle1.strGUID, with its questions, columns and
        /// options. The server deletes the questions first, and the local data changes only when
        /// RetCode is 0, so a failed request leaves the screen unchanged. The layout is then saved
        /// so the stored Setting matches.
        /// </summary>
        private void button2_Click(object sender, EventArgs e)
        {
            if (!string.IsNullOrEmpty(drawRectangle1.strGUID))
            {
                if (MessageBox.Show("删除组题目也将删除，是否确定删除？", "删除提示", MessageBoxButtons.YesNo).Equals(DialogResult.Yes))
                {
                    if (drawRectangle1.dicObjectiveGrp.ContainsKey(drawRectangle1.strGUID))
                    {
                        List<string> lsDelId = new List<string>();
                        // Collects the ids of the group's questions, which is what the
                        // batch-delete endpoint receives.
                        drawRectangle1.lsObjectQuts.FindAll(n => n.grpID.Equals(drawRectangle1.strGUID)).ForEach(model =>
                        {
                            lsDelId.Add(model.QuestionsID);
                        });
                        try
                        {
                            retMsg retMsga = TxtToJson.GetModel<retMsg>(HttpClientJson.SendByHttpClienttoApi("api/tpl/BatchDeleteObjectiveQuestions", lsDelId));
                            if (retMsga.RetCode.Equals(0))
                            {
                                // Option rectangles are removed from lsSelectRect before the
                                // option list is filtered, since their ids are only available from
                                // the options.
                                foreach (var model in drawRectangle1.lsOption.FindAll(n => n.grpID.Equals(drawRectangle1.strGUID)))
                                {
                                    drawRectangle1.lsSelectRect.Remove(model.OptionID);
                                }
                                drawRectangle1.lsObjectQuts.RemoveAll(n => n.grpID.Equals(drawRectangle1.strGUID));
                                drawRectangle1.lsCols.RemoveAll(n => n.grpID.Equals(drawRectangle1.strGUID));
                                drawRectangle1.lsOption.RemoveAll(n => n.grpID.Equals(drawRectangle1.strGUID));

                                drawRectangle1.lsObjectiveGrp.RemoveAll(n => n.grpID.Equals(drawRectangle1.strGUID));
                                drawRectangle1.delete();
                                drawRectangle1.RefreshRect();
                                saveFrameSetting();
                            }
                        }
                        catch (Exception ex)
                        {
                            MessageBox.Show(ex.Message);
                        }
                    }
                    else
                    {
                        MessageBox.Show("未选中组！");
                    }
                }
            }
            else
            {
                MessageBox.Show("未选中组！");
            }
        }

        /// <summary>
        /// Clears all objective questions of this frame on the server and, when RetCode is 0,
        /// empties every local list and rectangle, then saves the now-empty layout. A non-zero
        /// RetCode shows the server's Msg and keeps the local data.
        /// </summary>
        private void button4_Click(object sender, EventArgs e)
        {
            if (MessageBox.Show("是否确定清空客观题？", "删除提示", MessageBoxButtons.YesNo).Equals(DialogResult.Yes))
            {
                try
                {
                    retMsg ret = TxtToJson.GetModel<retMsg>(HttpClientJson.SendByHttpClienttoApi("api/tpl/ClearObjectiveQuestions?frameId=" + _Frame.FrameID));
                    if (ret.RetCode.Equals(0))
                    {
                        drawRectangle1.lsSelectRect.Clear();
                        drawRectangle1.lsObjectQuts.Clear();
                        drawRectangle1.lsCols.Clear();
                        drawRectangle1.lsOption.Clear();

                        drawRectangle1.lsObjectiveGrp.Clear();
                        drawRectangle1.delete();

                        drawRectangle1.RefreshRect();
                        saveFrameSetting();
                        MessageBox.Show("清空完成！");
                    }
                    else
                    {
                        MessageBox.Show(ret.Msg);
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                }
            }
        }

        /// <summary>
        /// button18's ForeColor doubles as the draw-mode flag: black means on. Switching on
        /// prepares a fresh group id in strGUID and starts timer1 to wait for the drawing to
        /// finish; switching off stops the timer and clears the pending id and selection.
        /// </summary>
        private void button18_Click(object sender, EventArgs e)
        {
            if (button18.ForeColor.Equals(Color.Black))
            {
                button18.ForeColor = Color.White;
                drawRectangle1.isDraw = false;
                timer1.Enabled = false;
                drawRectangle1.Cursor = Cursors.Default;
                drawRectangle1.SelectRect = new Rectangle();
                drawRectangle1.strGUID = "";
            }
            else
            {
                button18.ForeColor = Color.Black;
                drawRectangle1.isDraw = true;
                timer1.Enabled = true;
                drawRectangle1.Cursor = Cursors.Cross;
                drawRectangle1.SelectRect = new Rectangle();
                drawRectangle1.strGUID = Guid.NewGuid().ToString("N").ToUpper();
            }
        }

        /// <summary>
        /// Runs while draw mode is on and does nothing until drawRectangle1 sets isDraw to false.
        /// The timer is disabled first so the modal dialog below cannot be re-entered by later
        /// ticks.
        /// </summary>
        private void timer1_Tick(object sender, EventArgs e)
        {
            if (drawRectangle1.isDraw.Equals(false))
            {
                timer1.Enabled = false;
                // The dialog is preset from what drawRectangle1 found in the drawn area: one
                // question per entry in lsY and one choice per entry in lsX, defaulting to 4
                // choices when lsX is empty.
                _frm.qustCnt = drawRectangle1.lsY.Count;
                _frm.colCnt = drawRectangle1.lsX.Count == 0 ? 4 : drawRectangle1.lsX.Count;
                _frm.list.Clear();
                _frm.InitQuestions();
                _frm.ShowDialog();
                _frm.Activate();
                if (_frm.DialogResult.Equals(DialogResult.Yes))
                {
                    string guid = drawRectangle1.strGUID;
                    Rectangle rect = drawRectangle1.SelectRect;
                    addObjectiveGrp(guid, rect);
                    dicObjectiveQuestions = _frm.dicObjectiveQuestions;
                    // Question rows and options are built only when the group added just above is
                    // found in dicObjectiveGrp.
                    if (drawRectangle1.dicObjectiveGrp.ContainsKey(guid))
                    {
                        int No = 0;
                        foreach (var model in dicObjectiveQuestions)
                        {
                            // No is the 1-based position of the question in the dialog's
                            // dictionary order, used to pick its row position.
                            No++;
                            if (model.Value.IsVertical.Equals(0))
                            {
                                addObjectQuts(drawRectangle1.strGUID, model.Key, drawRectangle1.lsY, No, model.Value.IsVertical);
                            }
                            else
                            {
                                addObjectQuts(drawRectangle1.strGUID, model.Key, drawRectangle1.lsX, No, model.Value.IsVertical);
                            }

                            for (int i = 0, j = model.Value.OptionCount; i < j; i++)
                            {
                                // Columns are shared by every question in the group: column i + 1
                                // is created only the first time some question needs it. Questions
                                // with 4 and 5 options therefore give five columns, the fifth made
                                // by the second question. Because addCols numbers columns as the
                                // group's highest SerialNo plus one and they are created in order,
                                // the new column gets SerialNo i + 1.
                                string colsid = getColsIdByGrpId(guid, (i + 1));
                                if (model.Value.IsVertical.Equals(0))
                                {
                                    if (string.IsNullOrEmpty(colsid))
                                    {
                                        colsid = addCols(guid, drawRectangle1.lsX, model.Value.IsVertical);
                                    }
                                    addOption(guid, model.Key, colsid, drawRectangle1.size, model.Value.IsVertical);
                                }
                                else
                                {
                                    if (string.IsNullOrEmpty(colsid))
                                    {
                                        colsid = addCols(guid, drawRectangle1.lsY, model.Value.IsVertical);
                                    }
                                    addOption(guid, model.Key, colsid, drawRectangle1.size, model.Value.IsVertical);
                                }
                            }
                        }
                        // Run after all rows and options exist, so that drawRectangle1 can attach
                        // them to their group and question.
                        drawRectangle1.SetQutsToGroup();
                        drawRectangle1.SetOptionToQuts();
                    }
                    saveFrameSetting();
                }
                else
                {
                    // On cancel, the temporary rectangle drawn under the pending id is dropped and
                    // the pending id is cleared, so nothing of the aborted group stays on screen.
                    if (!string.IsNullOrEmpty(drawRectangle1.strGUID) && drawRectangle1.lsSelectRect.ContainsKey(drawRectangle1.strGUID))
                    {
                        drawRectangle1.lsSelectRect.Remove(drawRectangle1.strGUID);
                    }
                    drawRectangle1.strGUID = "";
                    drawRectangle1.SelectRect = new Rectangle();
                }
                drawRectangle1.lsTempRect.Clear();
                drawRectangle1.RefreshRect();
                // If draw mode is still on, it is set up again with a new group id so the user can
                // go on to draw the next group.
                if (button18.ForeColor.Equals(Color.Black))
                {
                    drawRectangle1.isDraw = true;
                    timer1.Enabled = true;
                    drawRectangle1.Cursor = Cursors.Cross;
                    drawRectangle1.SelectRect = new Rectangle();
                    drawRectangle1.strGUID = Guid.NewGuid().ToString("N").ToUpper();
                }
            }
        }

        private void button3_Click(object sender, EventArgs e)
        {
                // Opens the objective-question list for the same frame and exam course as a modal
                // dialog.
                frmObjectiveList cfm = new frmObjectiveList();
                cfm.mFrame = _Frame;
                cfm.ExamCourseId = _Frame.ExamCourseId;

                cfm.ShowDialog();
        }

        private void frmObjective_KeyDown(object sender, KeyEventArgs e)
        {
            // Ctrl on its own arrives as Control | ControlKey; it pauses synchronized moving until
            // frmObjective_KeyUp sees ControlKey released.
            if (e.KeyData.Equals(Keys.Control | Keys.ControlKey))
            {
                drawRectangle1.IsSycnMove = false;
                lblSyncModel.Text = "选项同步移动模式取消";
                drawRectangle1.RefreshRect();
            }

            // Both branches pass only e.KeyCode, so MoveRegion gets the same arrow value with or
            // without Ctrl. When Ctrl was pressed first, its own key-down has already cleared
            // IsSycnMove.
            if ((e.KeyData.Equals(Keys.Control | Keys.Up)) || (e.KeyData.Equals(Keys.Control | Keys.Down))
                || (e.KeyData.Equals(Keys.Control | Keys.Left))
                || (e.KeyData.Equals(Keys.Control | Keys.Right)))
            {
                drawRectangle1.MoveRegion(e.KeyCode);
            }

            if (e.KeyData.Equals(Keys.Down) || e.KeyData.Equals(Keys.Up) || e.KeyData.Equals(Keys.Left) || e.KeyData.Equals(Keys.Right))
            {
                drawRectangle1.MoveRegion(e.KeyCode);
            }
        }

        /// <summary>
        /// Returning false means the form does not handle dialog keys such as arrows and Tab as
        /// focus moves between controls. With KeyPreview on, the arrows then reach
        /// frmObjective_KeyDown to move the selection.
        /// </summary>
        protected override bool ProcessDialogKey(Keys keyData)
        {
            return false;
        }

        /// <summary>
        /// 对齐选项框，以面板为单位--
        /// 目前按第一个重绘后面的选项框
        /// </summary>
        private void btnAlign_Click(object sender, EventArgs e)
        {
            try
            {
                // Any exception from the alignment is shown in a message box instead of leaving
                // the handler.
                drawRectangle1.AlineByFirstGroup();
            }
            catch (Exception ex)
            { MessageBox.Show(ex.Message); }
        }

        private void drawRectangle1_MouseUp(object sender, MouseEventArgs e)
        {
            // Calls the form's own OnMouseUp with the picture control's event args before the
            // right-click handling.
            base.OnMouseUp(e);
            var strGUID = drawRectangle1.strGUID;
            if (e.Button.Equals(MouseButtons.Right) && strGUID != null)
            {
                try
                {
                    // The menu appears only when the selected id belongs to an existing group; its
                    // first item is relabelled with that group's name, and the menu opens at the
                    // cursor's screen position.
                    if (drawRectangle1.dicObjectiveGrp.ContainsKey(strGUID))
                    {
                        var strTitle = drawRectangle1.dicObjectiveGrp[strGUID].grpName;
                        this.cMenuVeluType.Items["tsmtGroupName"].Text = strTitle;
                        this.cMenuVeluType.Show(Control.MousePosition);
                    }
                }
                catch (Exception ex) { MessageBox.Show(ex.Message); }
            }
        }

        /// <summary>
        /// Sets ValueType on every question of the selected group from the clicked item's Tag ("0"
        /// to "3", as set in the designer). It loads the exam course's questions through TplInfo,
        /// keeps those whose ids appear in the group's rows, and writes them back. The lists in
        /// drawRectangle1 are not changed. A group with no questions sends an empty list.
        /// </summary>
        public void ChanageQutsTypeValue(object sender, EventArgs e)
        {
            try
            {
                ToolStripMenuItem itemclick = (ToolStripMenuItem)sender;
                var CurrSelecGroupGuid = drawRectangle1.strGUID;

                //获取当前组中的选项卡
                var qutsTpl = drawRectangle1.lsObjectQuts.Where(it => it.grpID == CurrSelecGroupGuid).Select(s => s.QuestionsID).ToArray();
                //更新本地
                var selectedQutsModel = TplInfo.GetObjectiveQuestionsByExamCourseId(_Frame.ExamCourseId).Where(p => qutsTpl.Contains(p.QuestionsID)).ToList();
                foreach (var model in selectedQutsModel)
                {
                    model.ValueType = Convert.ToInt32(itemclick.Tag.ToString()); //0 AJ 1 09 ...
                }
                if (TplInfo.CreateOrReplaceObjectiveQuestions(selectedQutsModel))
                {
                    MessageBox.Show("更新成功！", "更新提示");
                }
                else
                {
                    MessageBox.Show("更新失败！", "更新提示");

                }
            }
            catch (Exception ex)
            { MessageBox.Show("修改值类型失败！原因：" + ex.Message, "提示"); }
        }

        /// <summary>
        /// 组名右键菜单事件的注册
        /// </summary>
        private void RegistClickEvent()
        {
            foreach (ToolStripItem item in this.tsmtValueType.DropDownItems)
            {
                item.Click += new EventHandler(ChanageQutsTypeValue);
            }
        }

        private void chkSycnMove_CheckedChanged(object sender, EventArgs e)
        {
   
        }

        /// <summary>
        /// 键盘按键弹起时，恢复选项同步移动
        /// </summary>
        private void frmObjective_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.KeyData.Equals(Keys.ControlKey))
            {
                drawRectangle1.IsSycnMove = true;
                lblSyncModel.Text = "";
                drawRectangle1.RefreshRect();
            }
        }

        /// <summary>
        /// Copies the checkbox into drawRectangle1; both start as true in the designer, so they
        /// agree before the first change.
        /// </summary>
        private void chkNewDraw_CheckedChanged(object sender, EventArgs e)
        {
            drawRectangle1.IsNewDraw = this.chkNewDraw.Checked;
        }
    }
}
