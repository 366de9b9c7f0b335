/*
 * Read-only grid of one frame's saved objective questions. On load it fetches every question of
 * ExamCourseId, keeps those whose FrameId equals mFrame.FrameID and sorts them by SerialNo.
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
    /// 只读列出一个客观题框中已保存的题目，按序号排列。
    /// </summary>
    public class frmObjectiveList : Form
    {
        public tbFrame mFrame;
        public string ExamCourseId;

        internal DataGridView dgvList;

        public frmObjectiveList()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            this.dgvList = new DataGridView();
            ((System.ComponentModel.ISupportInitialize)(this.dgvList)).BeginInit();
            this.SuspendLayout();
            // 
            // dgvList
            // 
            this.dgvList.Dock = DockStyle.Fill;
            this.dgvList.AutoGenerateColumns = false;
            this.dgvList.ReadOnly = true;
            this.dgvList.AllowUserToAddRows = false;
            this.dgvList.AllowUserToDeleteRows = false;
            this.dgvList.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            this.dgvList.RowHeadersWidth = 30;
            this.dgvList.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            this.dgvList.Columns.Add(new DataGridViewTextBoxColumn { Name = "QuestionsName", DataPropertyName = "QuestionsName", HeaderText = "题目名称" });
            this.dgvList.Columns.Add(new DataGridViewTextBoxColumn { Name = "SerialNo", DataPropertyName = "SerialNo", HeaderText = "序号" });
            this.dgvList.Columns.Add(new DataGridViewTextBoxColumn { Name = "OptionCount", DataPropertyName = "OptionCount", HeaderText = "选项数" });
            this.dgvList.Columns.Add(new DataGridViewTextBoxColumn { Name = "IsVertical", DataPropertyName = "IsVertical", HeaderText = "是否竖排" });
            this.dgvList.Columns.Add(new DataGridViewTextBoxColumn { Name = "ValueType", DataPropertyName = "ValueType", HeaderText = "值类型" });
            // 
            // frmObjectiveList
            // 
            this.ClientSize = new Size(584, 461);
            this.Controls.Add(this.dgvList);
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "客观题列表";
            this.Load += new EventHandler(this.frmObjectiveList_Load);
            ((System.ComponentModel.ISupportInitialize)(this.dgvList)).EndInit();
            this.ResumeLayout(false);
        }

        private void frmObjectiveList_Load(object sender, EventArgs e)
        {
            try
            {
                List<tbObjectiveQuestions> list = TplInfo.GetObjectiveQuestionsByExamCourseId(ExamCourseId);
                // Both fields must be set before showing; IsVertical and ValueType appear as raw
                // numbers.
                dgvList.DataSource = list.Where(n => n.FrameId == mFrame.FrameID).OrderBy(n => n.SerialNo).ToList();
            }
            catch (Exception ex)
            {
                MessageBox.Show("读取客观题失败！" + ex.Message);
            }
        }
    }
}
