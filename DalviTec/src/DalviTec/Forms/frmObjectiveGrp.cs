/*
 * Dialog for the questions of a newly drawn objective group. InitQuestions builds
 * tbObjectiveQuestions rows into list and binds them through QuestionRow wrappers, so grid edits
 * land directly in those models. OK commits pending edits, saves list through TplInfo and, on
 * success, rebuilds dicObjectiveQuestions from it. bSaved is reset whenever the form becomes
 * visible, and it lets FormClosing turn every close other than a successful save into No.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;

using DalviTec.Models;
using DalviTec.Units;

namespace DalviTec.Forms
{
    /// <summary>
    /// 画出客观题组后设置组内题目（名称、选项数、是否竖排）。
    /// frmObjective 只建一个实例反复使用：每次先 list.Clear()，再 InitQuestions()，再 ShowDialog()。
    /// 确定保存成功返回 DialogResult.Yes，其它关闭方式均返回 DialogResult.No。
    /// </summary>
    public class frmObjectiveGrp : Form
    {
        /// <summary>
        /// Used only to look up existing questions for serial numbering; new rows take ExamCourseId
        /// from _Frame.
        /// </summary>
        public string ExamCourseId;
        public tbFrame _Frame;
        /// <summary>
        /// Number of rows to generate; values below 1 still produce one row.
        /// </summary>
        public int qustCnt;
        public int colCnt;
        /// <summary>
        /// Replaced, not merged, after each successful save, and keyed by QuestionsID.
        /// </summary>
        public Dictionary<string, tbObjectiveQuestions> dicObjectiveQuestions = new Dictionary<string, tbObjectiveQuestions>();

        /// <summary>
        /// 对话框中显示的题目行
        /// </summary>
        public List<tbObjectiveQuestions> list = new List<tbObjectiveQuestions>();

        internal DataGridView dgvList;
        private BindingSource bsList = new BindingSource();
        private Panel panel1;
        private Button btnOK;
        private Button btnCancel;
        // 本次显示中是否已保存成功；实例会被反复显示，所以每次显示时清零
        private bool bSaved;

        public frmObjectiveGrp()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            this.dgvList = new DataGridView();
            this.panel1 = new Panel();
            this.btnOK = new Button();
            this.btnCancel = new Button();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvList)).BeginInit();
            this.SuspendLayout();
            // 
            // dgvList
            // 
            this.dgvList.Dock = DockStyle.Fill;
            this.dgvList.AutoGenerateColumns = false;
            this.dgvList.AllowUserToAddRows = false;
            this.dgvList.AllowUserToDeleteRows = false;
            this.dgvList.RowHeadersWidth = 30;
            this.dgvList.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            this.dgvList.Columns.Add(new DataGridViewTextBoxColumn { Name = "QuestionsName", DataPropertyName = "QuestionsName", HeaderText = "题目名称" });
            this.dgvList.Columns.Add(new DataGridViewTextBoxColumn { Name = "SerialNo", DataPropertyName = "SerialNo", HeaderText = "序号", ReadOnly = true });
            this.dgvList.Columns.Add(new DataGridViewTextBoxColumn { Name = "OptionCount", DataPropertyName = "OptionCount", HeaderText = "选项数" });
            this.dgvList.Columns.Add(new DataGridViewCheckBoxColumn { Name = "IsVertical", DataPropertyName = "IsVertical", HeaderText = "是否竖排" });
            this.dgvList.DataError += new DataGridViewDataErrorEventHandler(this.dgvList_DataError);
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.btnOK);
            this.panel1.Controls.Add(this.btnCancel);
            this.panel1.Dock = DockStyle.Bottom;
            this.panel1.Size = new Size(434, 45);
            // 
            // btnOK
            // 
            this.btnOK.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.btnOK.Location = new Point(254, 10);
            this.btnOK.Size = new Size(75, 25);
            this.btnOK.Text = "确定";
            this.btnOK.Click += new EventHandler(this.btnOK_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.btnCancel.Location = new Point(342, 10);
            this.btnCancel.Size = new Size(75, 25);
            this.btnCancel.Text = "取消";
            this.btnCancel.Click += new EventHandler(this.btnCancel_Click);
            // 
            // frmObjectiveGrp
            // 
            this.ClientSize = new Size(434, 361);
            this.Controls.Add(this.dgvList);
            this.Controls.Add(this.panel1);
            this.MinimizeBox = false;
            this.MaximizeBox = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "客观题设置";
            this.FormClosing += new FormClosingEventHandler(this.frmObjectiveGrp_FormClosing);
            this.VisibleChanged += new EventHandler(this.frmObjectiveGrp_VisibleChanged);
            ((System.ComponentModel.ISupportInitialize)(this.dgvList)).EndInit();
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.bsList.DataSource = new List<QuestionRow>();
            this.dgvList.DataSource = this.bsList;
        }

        /// <summary>
        /// 按识别出的题数生成题目行（至少一行），序号接着本科目已有客观题的最大序号往下排。
        /// </summary>
        public void InitQuestions()
        {
            List<tbObjectiveQuestions> lsExist = TplInfo.GetObjectiveQuestionsByExamCourseId(ExamCourseId);
            // With saved serials up to 12 and qustCnt 5, the rows get serials 13 to 17; with none
            // saved they start at 1.
            int maxSerialNo = lsExist.Count > 0 ? lsExist.Max(n => n.SerialNo) : 0;
            for (int i = 1, j = Math.Max(1, qustCnt); i <= j; i++)
            {
                tbObjectiveQuestions model = new tbObjectiveQuestions();
                // "N" gives 32 hex digits without hyphens, upper-cased here.
                model.QuestionsID = Guid.NewGuid().ToString("N").ToUpper();
                model.SerialNo = maxSerialNo + i;
                model.QuestionsName = model.SerialNo.ToString();
                model.OptionCount = colCnt;
                model.IsVertical = 0;
                model.ExamCourseId = _Frame.ExamCourseId;
                model.FrameId = _Frame.FrameID;
                model.PageNo = _Frame.PageNo;
                list.Add(model);
            }
            // 实例被重复使用，所以每次都重新绑定；先解除表格绑定，否则新行数少于上次的当前行时 Mono 会越界
            dgvList.DataSource = null;
            // Each wrapper points at a model in list, so nothing has to be copied back on save.
            bsList.DataSource = list.Select(n => new QuestionRow(n)).ToList();
            dgvList.DataSource = bsList;
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            // Committing the cell being edited first makes list hold the value the user typed
            // last.
            dgvList.EndEdit();
            bsList.EndEdit();
            try
            {
                if (!TplInfo.CreateOrReplaceObjectiveQuestions(list))
                {
                    MessageBox.Show("保存失败！");
                    return;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("保存失败！" + ex.Message);
                return;
            }
            Dictionary<string, tbObjectiveQuestions> dic = new Dictionary<string, tbObjectiveQuestions>();
            // Indexer assignment means a repeated QuestionsID overwrites instead of throwing.
            list.ForEach(model => dic[model.QuestionsID] = model);
            dicObjectiveQuestions = dic;
            // Set before DialogResult so that FormClosing keeps Yes.
            bSaved = true;
            this.DialogResult = DialogResult.Yes;
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.No;
        }

        private void frmObjectiveGrp_VisibleChanged(object sender, EventArgs e)
        {
            if (this.Visible)
            {
                bSaved = false;
            }
        }

        private void frmObjectiveGrp_FormClosing(object sender, FormClosingEventArgs e)
        {
            // 点窗口的 X 关闭时 DialogResult 为 Cancel（或仍是上次的 Yes），统一改成 No，只有本次保存成功才是 Yes
            if (!bSaved && !this.DialogResult.Equals(DialogResult.No))
            {
                this.DialogResult = DialogResult.No;
            }
        }

        /// <summary>
        /// 表格的一行，直接读写 list 中的题目；IsVertical 以勾选框显示（勾选为 1 竖排）
        /// </summary>
        private class QuestionRow
        {
            private readonly tbObjectiveQuestions model;
            public QuestionRow(tbObjectiveQuestions model) { this.model = model; }
            public string QuestionsName { get { return model.QuestionsName; } set { model.QuestionsName = value; } }
            public int SerialNo { get { return model.SerialNo; } }
            public int OptionCount { get { return model.OptionCount; } set { model.OptionCount = value; } }
            /// <summary>
            /// Any stored value other than 1 shows unchecked; checking writes 1 and unchecking
            /// writes 0.
            /// </summary>
            public bool IsVertical { get { return model.IsVertical.Equals(1); } set { model.IsVertical = value ? 1 : 0; } }
        }

        private void dgvList_DataError(object sender, DataGridViewDataErrorEventArgs e)
        {
            MessageBox.Show("输入格式不正确！");
            // Input that cannot convert to the column's type, such as letters in the option count,
            // is reported here, and the grid's own exception is suppressed.
            e.ThrowException = false;
        }
    }
}
