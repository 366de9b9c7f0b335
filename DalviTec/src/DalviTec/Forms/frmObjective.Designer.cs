using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;

using CutImage;
using System.Threading;
using System.ComponentModel;
using DalviTec.Models;
using DalviTec.Units;

namespace DalviTec.Forms
{
    partial class frmObjective
    {
        private System.ComponentModel.IContainer components;//定义相对应组件
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button button2;
        private System.Windows.Forms.Button button1;
        private System.Windows.Forms.Panel panel3;
        private System.Windows.Forms.Panel panel4;
        private System.Windows.Forms.Button button18;
        private System.Windows.Forms.Button button3;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Button button4;
        private DrawRectangle drawRectangle1;
        private System.Windows.Forms.Timer timer1;
        private Panel panel5;
        private Button btnAlign;
        private Label label3;
        private ContextMenuStrip cMenuVeluType;
        private ToolStripMenuItem tsmtValueType;
        private ToolStripMenuItem aJToolStripMenuItem;
        private ToolStripMenuItem numberToolStripMenuItem;
        private ToolStripMenuItem tFToolStripMenuItem;
        private ToolStripMenuItem fTToolStripMenuItem;
        private ToolStripMenuItem tsmtGroupName;
        private ToolStripSeparator toolStripSeparator1;
        private Label lblSyncModel;
        private CheckBox chkNewDraw;

        /// <summary>
        /// 清理所有正在使用的资源。
        /// </summary>
        /// <param name="disposing">如果应释放托管资源，为 true；否则为 false。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows 窗体设计器生成的代码

        /// <summary>
        /// 设计器支持所需的方法 - 不要
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmObjective));
            this.panel1 = new System.Windows.Forms.Panel();
            this.panel5 = new System.Windows.Forms.Panel();
            this.chkNewDraw = new CheckBox();
            this.lblSyncModel = new System.Windows.Forms.Label();
            this.btnAlign = new System.Windows.Forms.Button();
            this.label3 = new System.Windows.Forms.Label();
            this.panel4 = new System.Windows.Forms.Panel();
            this.button18 = new System.Windows.Forms.Button();
            this.button3 = new System.Windows.Forms.Button();
            this.label2 = new System.Windows.Forms.Label();
            this.panel2 = new System.Windows.Forms.Panel();
            this.button4 = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.button2 = new System.Windows.Forms.Button();
            this.button1 = new System.Windows.Forms.Button();
            this.panel3 = new System.Windows.Forms.Panel();
            this.drawRectangle1 = new DrawRectangle(this.components);
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.cMenuVeluType = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.tsmtGroupName = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.tsmtValueType = new System.Windows.Forms.ToolStripMenuItem();
            this.aJToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.numberToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.tFToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.fTToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.panel1.SuspendLayout();
            this.panel5.SuspendLayout();
            this.panel4.SuspendLayout();
            this.panel2.SuspendLayout();
            this.panel3.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.drawRectangle1)).BeginInit();
            this.cMenuVeluType.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("panel1.BackgroundImage")));
            this.panel1.Controls.Add(this.panel5);
            this.panel1.Controls.Add(this.panel4);
            this.panel1.Controls.Add(this.panel2);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(784, 92);
            this.panel1.TabIndex = 1;
            // 
            // panel5
            // 
            this.panel5.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("panel5.BackgroundImage")));
            this.panel5.Controls.Add(this.chkNewDraw);
            this.panel5.Controls.Add(this.lblSyncModel);
            this.panel5.Controls.Add(this.btnAlign);
            this.panel5.Controls.Add(this.label3);
            this.panel5.Dock = System.Windows.Forms.DockStyle.Left;
            this.panel5.Location = new System.Drawing.Point(496, 0);
            this.panel5.Name = "panel5";
            this.panel5.Size = new System.Drawing.Size(248, 92);
            this.panel5.TabIndex = 30;
            // 
            // chkNewDraw
            // 
            this.chkNewDraw.AutoSize = true;
            this.chkNewDraw.BackColor = System.Drawing.SystemColors.ButtonHighlight;
            this.chkNewDraw.Checked = true;
            this.chkNewDraw.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkNewDraw.Location = new System.Drawing.Point(144, 47);
            this.chkNewDraw.Name = "chkNewDraw";
            this.chkNewDraw.Size = new System.Drawing.Size(84, 16);
            this.chkNewDraw.TabIndex = 29;
            this.chkNewDraw.Text = "启用新识别";
            this.chkNewDraw.UseVisualStyleBackColor = false;
            this.chkNewDraw.CheckedChanged += new System.EventHandler(this.chkNewDraw_CheckedChanged);
            // 
            // lblSyncModel
            // 
            this.lblSyncModel.AutoSize = true;
            this.lblSyncModel.BackColor = System.Drawing.SystemColors.ButtonHighlight;
            this.lblSyncModel.ForeColor = System.Drawing.Color.Red;
            this.lblSyncModel.Location = new System.Drawing.Point(100, 20);
            this.lblSyncModel.Name = "lblSyncModel";
            this.lblSyncModel.Size = new System.Drawing.Size(41, 12);
            this.lblSyncModel.TabIndex = 28;
            this.lblSyncModel.Text = "label4";
            // 
            // btnAlign
            // 
            this.btnAlign.BackColor = System.Drawing.Color.SeaGreen;
            this.btnAlign.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnAlign.Font = new System.Drawing.Font("微软雅黑", 10.5F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.btnAlign.ForeColor = System.Drawing.Color.White;
            this.btnAlign.Location = new System.Drawing.Point(27, 37);
            this.btnAlign.Name = "btnAlign";
            this.btnAlign.Size = new System.Drawing.Size(99, 38);
            this.btnAlign.TabIndex = 27;
            this.btnAlign.Text = "对齐选项框";
            this.btnAlign.UseVisualStyleBackColor = false;
            this.btnAlign.Click += new System.EventHandler(this.btnAlign_Click);
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.BackColor = System.Drawing.Color.Transparent;
            this.label3.Font = new System.Drawing.Font("宋体", 10.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.label3.ForeColor = System.Drawing.SystemColors.ControlDark;
            this.label3.Location = new System.Drawing.Point(17, 18);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(77, 14);
            this.label3.TabIndex = 21;
            this.label3.Text = "选项框对齐";
            // 
            // panel4
            // 
            this.panel4.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("panel4.BackgroundImage")));
            this.panel4.Controls.Add(this.button18);
            this.panel4.Controls.Add(this.button3);
            this.panel4.Controls.Add(this.label2);
            this.panel4.Dock = System.Windows.Forms.DockStyle.Left;
            this.panel4.Location = new System.Drawing.Point(248, 0);
            this.panel4.Name = "panel4";
            this.panel4.Size = new System.Drawing.Size(248, 92);
            this.panel4.TabIndex = 1;
            // 
            // button18
            // 
            this.button18.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("button18.BackgroundImage")));
            this.button18.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.button18.Font = new System.Drawing.Font("微软雅黑", 10.5F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.button18.ForeColor = System.Drawing.Color.White;
            this.button18.Location = new System.Drawing.Point(38, 37);
            this.button18.Name = "button18";
            this.button18.Size = new System.Drawing.Size(65, 38);
            this.button18.TabIndex = 28;
            this.button18.Text = "框选";
            this.button18.UseVisualStyleBackColor = true;
            this.button18.Click += new System.EventHandler(this.button18_Click);
            // 
            // button3
            // 
            this.button3.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("button3.BackgroundImage")));
            this.button3.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.button3.Font = new System.Drawing.Font("微软雅黑", 10.5F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.button3.ForeColor = System.Drawing.Color.White;
            this.button3.Location = new System.Drawing.Point(112, 37);
            this.button3.Name = "button3";
            this.button3.Size = new System.Drawing.Size(99, 38);
            this.button3.TabIndex = 27;
            this.button3.Text = "客观题查看";
            this.button3.UseVisualStyleBackColor = true;
            this.button3.Click += new System.EventHandler(this.button3_Click);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.BackColor = System.Drawing.Color.Transparent;
            this.label2.Font = new System.Drawing.Font("宋体", 10.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.label2.ForeColor = System.Drawing.SystemColors.ControlDark;
            this.label2.Location = new System.Drawing.Point(17, 20);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(63, 14);
            this.label2.TabIndex = 21;
            this.label2.Text = "题目设置";
            // 
            // panel2
            // 
            this.panel2.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("panel2.BackgroundImage")));
            this.panel2.Controls.Add(this.button4);
            this.panel2.Controls.Add(this.label1);
            this.panel2.Controls.Add(this.button2);
            this.panel2.Controls.Add(this.button1);
            this.panel2.Dock = System.Windows.Forms.DockStyle.Left;
            this.panel2.Location = new System.Drawing.Point(0, 0);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(248, 92);
            this.panel2.TabIndex = 0;
            // 
            // button4
            // 
            this.button4.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("button4.BackgroundImage")));
            this.button4.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.button4.Font = new System.Drawing.Font("微软雅黑", 10.5F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.button4.ForeColor = System.Drawing.Color.White;
            this.button4.Location = new System.Drawing.Point(161, 37);
            this.button4.Name = "button4";
            this.button4.Size = new System.Drawing.Size(59, 38);
            this.button4.TabIndex = 22;
            this.button4.Text = "清空";
            this.button4.UseVisualStyleBackColor = true;
            this.button4.Click += new System.EventHandler(this.button4_Click);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.BackColor = System.Drawing.Color.Transparent;
            this.label1.Font = new System.Drawing.Font("宋体", 10.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.label1.ForeColor = System.Drawing.SystemColors.ControlDark;
            this.label1.Location = new System.Drawing.Point(20, 20);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(63, 14);
            this.label1.TabIndex = 21;
            this.label1.Text = "常用功能";
            // 
            // button2
            // 
            this.button2.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("button2.BackgroundImage")));
            this.button2.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.button2.Font = new System.Drawing.Font("微软雅黑", 10.5F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.button2.ForeColor = System.Drawing.Color.White;
            this.button2.Location = new System.Drawing.Point(96, 37);
            this.button2.Name = "button2";
            this.button2.Size = new System.Drawing.Size(59, 38);
            this.button2.TabIndex = 15;
            this.button2.Text = "删除";
            this.button2.UseVisualStyleBackColor = true;
            this.button2.Click += new System.EventHandler(this.button2_Click);
            // 
            // button1
            // 
            this.button1.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("button1.BackgroundImage")));
            this.button1.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.button1.Font = new System.Drawing.Font("微软雅黑", 10.5F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.button1.ForeColor = System.Drawing.Color.White;
            this.button1.Location = new System.Drawing.Point(27, 37);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(63, 38);
            this.button1.TabIndex = 18;
            this.button1.Text = "保存";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // panel3
            // 
            this.panel3.AutoScroll = true;
            this.panel3.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("panel3.BackgroundImage")));
            this.panel3.Controls.Add(this.drawRectangle1);
            this.panel3.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel3.Location = new System.Drawing.Point(0, 92);
            this.panel3.Name = "panel3";
            this.panel3.Size = new System.Drawing.Size(784, 470);
            this.panel3.TabIndex = 2;
            // 
            // drawRectangle1
            // 
            this.drawRectangle1.CurrentSelectedFrameID = null;
            this.drawRectangle1.IsNewDraw = true;
            this.drawRectangle1.IsSycnMove = true;
            this.drawRectangle1.Location = new System.Drawing.Point(0, 0);
            this.drawRectangle1.Name = "drawRectangle1";
            this.drawRectangle1.Size = new System.Drawing.Size(772, 458);
            this.drawRectangle1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.drawRectangle1.TabIndex = 0;
            this.drawRectangle1.TabStop = false;
            this.drawRectangle1.MouseUp += new System.Windows.Forms.MouseEventHandler(this.drawRectangle1_MouseUp);
            // 
            // timer1
            // 
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            // 
            // cMenuVeluType
            // 
            this.cMenuVeluType.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsmtGroupName,
            this.toolStripSeparator1,
            this.tsmtValueType});
            this.cMenuVeluType.Name = "cMenuVeluType";
            this.cMenuVeluType.Size = new System.Drawing.Size(137, 54);
            // 
            // tsmtGroupName
            // 
            this.tsmtGroupName.Name = "tsmtGroupName";
            this.tsmtGroupName.Size = new System.Drawing.Size(136, 22);
            this.tsmtGroupName.Text = "组1";
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(133, 6);
            // 
            // tsmtValueType
            // 
            this.tsmtValueType.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.aJToolStripMenuItem,
            this.numberToolStripMenuItem,
            this.tFToolStripMenuItem,
            this.fTToolStripMenuItem});
            this.tsmtValueType.Name = "tsmtValueType";
            this.tsmtValueType.Size = new System.Drawing.Size(136, 22);
            this.tsmtValueType.Text = "值类型设置";
            // 
            // aJToolStripMenuItem
            // 
            this.aJToolStripMenuItem.Name = "aJToolStripMenuItem";
            this.aJToolStripMenuItem.Size = new System.Drawing.Size(102, 22);
            this.aJToolStripMenuItem.Tag = "0";
            this.aJToolStripMenuItem.Text = "A到J";
            // 
            // numberToolStripMenuItem
            // 
            this.numberToolStripMenuItem.Name = "numberToolStripMenuItem";
            this.numberToolStripMenuItem.Size = new System.Drawing.Size(102, 22);
            this.numberToolStripMenuItem.Tag = "1";
            this.numberToolStripMenuItem.Text = "0到9";
            // 
            // tFToolStripMenuItem
            // 
            this.tFToolStripMenuItem.Name = "tFToolStripMenuItem";
            this.tFToolStripMenuItem.Size = new System.Drawing.Size(102, 22);
            this.tFToolStripMenuItem.Tag = "2";
            this.tFToolStripMenuItem.Text = "T&&F";
            // 
            // fTToolStripMenuItem
            // 
            this.fTToolStripMenuItem.Name = "fTToolStripMenuItem";
            this.fTToolStripMenuItem.Size = new System.Drawing.Size(102, 22);
            this.fTToolStripMenuItem.Tag = "3";
            this.fTToolStripMenuItem.Text = "F&&T";
            // 
            // frmObjective
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(784, 562);
            this.Controls.Add(this.panel3);
            this.Controls.Add(this.panel1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.KeyPreview = true;
            this.Name = "frmObjective";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "OMR选择题设置";
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            this.Load += new System.EventHandler(this.frmObjective_Load);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.frmObjective_KeyDown);
            this.KeyUp += new System.Windows.Forms.KeyEventHandler(this.frmObjective_KeyUp);
            this.panel1.ResumeLayout(false);
            this.panel5.ResumeLayout(false);
            this.panel5.PerformLayout();
            this.panel4.ResumeLayout(false);
            this.panel4.PerformLayout();
            this.panel2.ResumeLayout(false);
            this.panel2.PerformLayout();
            this.panel3.ResumeLayout(false);
            this.panel3.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.drawRectangle1)).EndInit();
            this.cMenuVeluType.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

    }
}
