/*
 * Dialog that renames one frame. It shows mFrame's current name on load and, on save, sends the
 * renamed frame to the server, closing with OK only when the reply's Msg is "success".
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;

using DalviTec.Models;

namespace DalviTec.Forms
{
    /// <summary>
    /// 普通框（FrameType 6）改名，保存成功后以 DialogResult.OK 关闭。
    /// </summary>
    public class frmFrameEdit : Form
    {
        public tbFrame mFrame;

        private Label label1;
        internal TextBox txtFrameName;
        internal Button btnSave;

        public frmFrameEdit()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            this.label1 = new Label();
            this.txtFrameName = new TextBox();
            this.btnSave = new Button();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new Point(12, 23);
            this.label1.Text = "框名称：";
            // 
            // txtFrameName
            // 
            this.txtFrameName.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.txtFrameName.Location = new Point(75, 20);
            this.txtFrameName.Size = new Size(247, 21);
            // 
            // btnSave
            // 
            this.btnSave.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.btnSave.Location = new Point(247, 55);
            this.btnSave.Size = new Size(75, 25);
            this.btnSave.Text = "保存";
            this.btnSave.Click += new EventHandler(this.btnSave_Click);
            // 
            // frmFrameEdit
            // 
            this.AcceptButton = this.btnSave;
            this.ClientSize = new Size(334, 92);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.txtFrameName);
            this.Controls.Add(this.btnSave);
            this.MinimizeBox = false;
            this.MaximizeBox = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "编辑框";
            this.Load += new EventHandler(this.frmFrameEdit_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private void frmFrameEdit_Load(object sender, EventArgs e)
        {
            // mFrame must be assigned before the form is shown.
            txtFrameName.Text = mFrame.FrameName;
        }

        private void btnSave_Click(object sender, EventArgs e)
        {
            if (string.IsNullOrWhiteSpace(txtFrameName.Text))
            {
                MessageBox.Show("框名称不能为空！");
                return;
            }
            // The trimmed name is written into the caller's mFrame before the request, so it
            // remains changed when saving fails.
            mFrame.FrameName = txtFrameName.Text.Trim();
            try
            {
                // The endpoint takes a list, so the single frame is wrapped in one.
                retMsg ret = TxtToJson.GetModel<retMsg>(HttpClientJson.SendByFlurlApi("api/tpl/CreateFrame", new List<tbFrame> { mFrame }));
                if (ret.Msg.Equals("success"))
                {
                    this.DialogResult = DialogResult.OK;
                    return;
                }
                MessageBox.Show(ret.Msg);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
    }
}
