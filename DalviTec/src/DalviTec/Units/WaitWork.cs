/*
 * Shows a small borderless, top-most wait window on the calling thread and returns a
 * BackgroundWorker that only acts as its off switch. The caller starts the worker and later calls
 * CancelAsync. The worker's loop then ends and IsBusy turns false, and a 100 ms UI timer on the
 * calling thread disposes both itself and the window. The timer only ticks while that thread pumps
 * messages. If the worker is never started, IsBusy is already false, so the window goes away at
 * the first tick.
 */
using System.ComponentModel;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

namespace DalviTec.Units
{
    /// <summary>
    /// 显示“请稍候”小窗，直到 CancelAsync。小窗建在调用线程上、不抢焦点：Mono 的窗体不能安全地跑在第二个界面线程上
    /// （计时器与鼠标消息会串到别的线程，小窗关不掉）
    /// </summary>
    public class WaitWork
    {
        public BackgroundWorker GetWorker(string text)
        {
            BackgroundWorker worker = new BackgroundWorker { WorkerSupportsCancellation = true };
            Form frm = new WaitForm { FormBorderStyle = FormBorderStyle.None, StartPosition = FormStartPosition.CenterScreen, Size = new Size(260, 60), ShowInTaskbar = false, TopMost = true };
            // The form has no controls, so the text is drawn centred on every paint.
            frm.Paint += (sender, e) => TextRenderer.DrawText(e.Graphics, text, frm.Font, frm.ClientRectangle, frm.ForeColor, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
            // 后台线程只等 CancelAsync；它结束（IsBusy 变为 false）后小窗由本线程的计时器 Dispose（有模态框开着时 Mono 的 Close 关不掉小窗）
            worker.DoWork += (sender, e) =>
            {
                while (!worker.CancellationPending)
                {
                    Thread.Sleep(20);
                }
                e.Cancel = true;
            };
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 100 };
            timer.Tick += (s, a) =>
            {
                if (!worker.IsBusy)
                {
                    timer.Dispose();
                    frm.Dispose();
                }
            };
            timer.Start();
            frm.Show();
            // Update paints the window at once, so the text shows even before the calling thread
            // next pumps messages.
            frm.Update();
            return worker;
        }

        private class WaitForm : Form
        {
            protected override bool ShowWithoutActivation => true;
        }
    }
}
