/*
 * Shows a frame's cut image and outlines every detected fill box. On load the image goes to the
 * OpenCV box finder, which yields one box size and lists of X and Y positions, and each pair
 * becomes a rectangle drawn by OmrDrawRectangle.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;

using CutImage;

namespace DalviTec.Forms
{
    /// <summary>
    /// 考号区域（FrameType 4）识别测试：显示框的切图，并用红框标出识别到的每个填涂框。
    /// </summary>
    public class frmTestOMR : Form
    {
        public tbFrame _Frame;
        public Image image;

        private System.ComponentModel.IContainer components;
        private Panel panel1;
        internal OmrDrawRectangle omrDrawRectangle1;

        public frmTestOMR()
        {
            InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.panel1 = new Panel();
            this.omrDrawRectangle1 = new OmrDrawRectangle(this.components);
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.omrDrawRectangle1)).BeginInit();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.AutoScroll = true;
            this.panel1.Controls.Add(this.omrDrawRectangle1);
            this.panel1.Dock = DockStyle.Fill;
            // 
            // omrDrawRectangle1
            // 
            this.omrDrawRectangle1.Location = new Point(0, 0);
            this.omrDrawRectangle1.SizeMode = PictureBoxSizeMode.AutoSize;
            // 
            // frmTestOMR
            // 
            this.ClientSize = new Size(784, 561);
            this.Controls.Add(this.panel1);
            this.StartPosition = FormStartPosition.CenterParent;
            this.Load += new EventHandler(this.frmTestOMR_Load);
            ((System.ComponentModel.ISupportInitialize)(this.omrDrawRectangle1)).EndInit();
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        private void frmTestOMR_Load(object sender, EventArgs e)
        {
            this.Text = _Frame.FrameName;
            omrDrawRectangle1.Image = image;
            // Cleared so that a reload does not keep rectangles from an earlier image.
            omrDrawRectangle1.lsTempRect.Clear();
            Size size;
            List<int> lsX, lsY;
            // image must be a Bitmap for this cast; the caller sets _Frame and image before
            // showing the form.
            CutImageUnits.PicHelper.FindBundingBoxByOpenCV((Bitmap)image, out size, out lsX, out lsY);
            lsY.ForEach(y =>
            {
                lsX.ForEach(x =>
                {
                    // Every Y is crossed with every X: 3 X values and 10 Y values give 30
                    // rectangles of the same size.
                    omrDrawRectangle1.lsTempRect.Add(new Rectangle(x, y, size.Width, size.Height));
                });
            });
            // OnPaint 只在 SelectRect 非空时画 lsTempRect，所以选中整张切图；
            // strGUID 置空，OnPaint 查字典时不会因 null 键出错，也不会拖动选区。
            omrDrawRectangle1.strGUID = "";
            omrDrawRectangle1.SelectRect = new Rectangle(0, 0, image.Width, image.Height);
            omrDrawRectangle1.Invalidate();
        }
    }
}
