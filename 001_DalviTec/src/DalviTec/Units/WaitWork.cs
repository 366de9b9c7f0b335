using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace DalviTec.Units
{
    /// <summary>
    /// 后台显示“请稍候”小窗，直到 CancelAsync
    /// </summary>
    public class WaitWork
    {
        public BackgroundWorker GetWorker(string text)
        {
            BackgroundWorker worker = new BackgroundWorker { WorkerSupportsCancellation = true };
            worker.DoWork += (sender, e) =>
            {
                Form frm = new Form { FormBorderStyle = FormBorderStyle.None, StartPosition = FormStartPosition.CenterScreen, Size = new Size(260, 60), ShowInTaskbar = false, TopMost = true };
                frm.Controls.Add(new Label { Text = text, Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleCenter });
                Timer timer = new Timer { Interval = 100 };
                timer.Tick += (s, a) =>
                {
                    if (worker.CancellationPending)
                    {
                        timer.Stop();
                        frm.Close();
                    }
                };
                timer.Start();
                Application.Run(frm);
                e.Cancel = true;
            };
            return worker;
        }
    }
}
