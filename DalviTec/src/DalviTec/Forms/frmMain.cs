/*
 * Main window, built in the constructor. A ScanPaper is created for the exam course, and each of
 * its template pages gets a tab with a scrollable DrawRectangle over the page image, holding that
 * page's frames and their rectangles keyed by FrameID. A last tab hosts the scan view. The form's
 * component container is shared with these controls and disposed with the form.
 */
using CutImage;
using DalviTec.Domain;
using DalviTec.Models;
using OpenCvSharp.Extensions;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace DalviTec.Forms
{
    /// <summary>
    /// 主窗口：每页模板一个标签页（可选中、拖动、双击编辑模板框），另有扫描标签页
    /// </summary>
    public class frmMain : Form
    {
        private IContainer components = new Container();
        internal TabControl tabMain = new TabControl { Dock = DockStyle.Fill };
        internal ScanPaper scanPaper;

        public frmMain(string examCourseId)
        {
            Text = "答题卡模板与扫描";
            Size = new Size(1200, 800);
            StartPosition = FormStartPosition.CenterScreen;
            Controls.Add(tabMain);
            scanPaper = new ScanPaper(examCourseId, components);
            foreach (tbTplImg page in scanPaper.LsTplImg)
            {
                DrawRectangle dr = new DrawRectangle(components) { SizeMode = PictureBoxSizeMode.AutoSize, Image = BitmapConverter.ToBitmap(scanPaper.TplImages[page.PageNo]) };
                // Frame page numbers are ints while template pages use strings, so they are
                // compared as text.
                dr.lsFrame = scanPaper.LsFrame.FindAll(n => n.PageNo.ToString() == page.PageNo);
                dr.lsFrame.ForEach(frame => dr.lsSelectRect.Add(frame.FrameID, new Rectangle(frame.X, frame.Y, frame.Width, frame.Height)));
                Panel panel = new Panel { Dock = DockStyle.Fill, AutoScroll = true };
                panel.Controls.Add(dr);
                TabPage tab = new TabPage("模板第" + page.PageNo + "页");
                tab.Controls.Add(panel);
                tabMain.TabPages.Add(tab);
            }
            TabPage scan = new TabPage("扫描");
            scan.Controls.Add(scanPaper.SplitContainer);
            tabMain.TabPages.Add(scan);
            // Closing is cancelled unless it comes from Application.Exit or sysPubComm.Exit()
            // returns Yes; for an Application.Exit close the prompt is never called.
            FormClosing += (sender, e) => e.Cancel = e.CloseReason != CloseReason.ApplicationExitCall && sysPubComm.Exit() != DialogResult.Yes;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
