/*
 * Drives start-up through Program.Main, a non-public static method reached by reflection, and the
 * frmMain window it opens. The login cases change app config values and restore or check them
 * afterwards. The frame case logs in directly and double-clicks each seeded frame on the first
 * template page, then checks which dialog opens and the size of the image it holds.
 */
using CutImage;
using DalviTec.Forms;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace DalviTec.Tests
{
    /// <summary>
    /// The start: Program.Main logs in and runs the main window.
    /// </summary>
    public class MainTests
    {
        static void Main() => typeof(Program).GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);

        [Fact]
        public void WrongPasswordEndsWithTheServersMessage()
        {
            // The stored password is saved first and put back in finally, so later cases that log
            // in through the config still get the right one.
            string password = AppSetingFun.GetAppConfig("Password");
            AppSetingFun.UpdateAppConfig("Password", "wrong");
            try
            {
                // The only message seen is the server's login error, and no main window is left
                // open.
                List<string> texts = Ui.Modal(Main, DialogResult.OK);
                Assert.Equal(new[] { "用户名或密码错误" }, texts);
                Assert.Empty(Application.OpenForms.OfType<frmMain>());
            }
            finally
            {
                AppSetingFun.UpdateAppConfig("Password", password);
            }
        }

        [Fact]
        public void RightPasswordOpensTheTemplateAndScanTabs()
        {
            // Clearing the token lets the check after Main show that a successful login stored a
            // new one.
            AppSetingFun.UpdateAppConfig("access_token", "");
            List<string> tabs = null, asked = null;
            bool keptOpen = false;
            Timer timer = new Timer { Interval = 100 };
            // Main blocks in the message loop, so this tick handler does the checks once frmMain
            // is open; the tabs check makes it run only once.
            timer.Tick += (s, e) =>
            {
                frmMain main = Application.OpenForms.OfType<frmMain>().FirstOrDefault();
                if (main == null || tabs != null) return;
                tabs = main.tabMain.TabPages.Cast<TabPage>().Select(t => t.Text).ToList();
                // Closing the main window asks for confirmation, and answering No must keep it
                // visible.
                asked = Ui.Modal(main.Close, DialogResult.No);
                keptOpen = main.Visible;
                timer.Stop();
                // ExitThread ends the message loop so that Main returns and the assertions below
                // run.
                Application.ExitThread();
            };
            timer.Start();
            Main();
            timer.Dispose();
            Assert.NotEmpty(AppSetingFun.GetAppConfig("access_token"));
            // The tabs are one per template page, titled with its page number, followed by the
            // scan tab.
            Assert.Equal(ServerTests.Pages().Select(p => "模板第" + p.PageNo + "页").Concat(new[] { "扫描" }), tabs);
            Assert.Equal(new[] { "是否确定退出扫描端" }, asked);
            Assert.True(keptOpen);
        }

        [Fact]
        public void DoubleClickOpensEachFramesDialogWithItsImage()
        {
            Ui.Login();
            using (frmMain main = new frmMain(ServerTests.Course))
            {
                main.Show();
                DrawRectangle dr = (DrawRectangle)main.tabMain.TabPages[0].Controls[0].Controls[0];
                Dictionary<int, Type> types = new Dictionary<int, Type> { [4] = typeof(frmTestOMR), [5] = typeof(frmObjective), [6] = typeof(frmFrameEdit), [7] = typeof(frmChooseDo) };
                // Frames whose ID starts with FRM_T_ are left out, and the rest must cover frame
                // types 4 to 7.
                List<tbFrame> seeded = dr.lsFrame.FindAll(f => !f.FrameID.StartsWith("FRM_T_"));
                Assert.Equal(new[] { 4, 5, 6, 7 }, seeded.Select(f => f.FrameType).Distinct().OrderBy(t => t));
                foreach (tbFrame frame in seeded)
                {
                    MouseEventArgs at = new MouseEventArgs(MouseButtons.Left, 1, frame.X + frame.Width / 2, frame.Y + frame.Height / 2, 0);
                    Ui.Call(dr, "OnMouseMove", new MouseEventArgs(MouseButtons.None, 0, at.X, at.Y, 0));
                    // Down, up, down, double-click, up follows the order in which Windows raises a
                    // double-click, all at the frame's centre.
                    Ui.Call(dr, "OnMouseDown", at);
                    Ui.Call(dr, "OnMouseUp", at);
                    Ui.Call(dr, "OnMouseDown", at);
                    Form shown = null;
                    Size size = Size.Empty;
                    // Only the first dialog shown is recorded, and each dialog is cancelled to
                    // close it; for frmFrameEdit (type 6) no image field is read.
                    Ui.Modal(() => Ui.Call(dr, "OnDoubleClick", EventArgs.Empty), f =>
                    {
                        if (shown == null && frame.FrameType != 6)
                            size = Ui.Field<Image>(f, "image").Size;
                        shown = shown ?? f;
                        f.DialogResult = DialogResult.Cancel;
                    });
                    Ui.Call(dr, "OnMouseUp", at);
                    Assert.IsType(types[frame.FrameType], shown);
                    // frmFrameEdit exposes the frame as mFrame, while the other dialogs keep it in
                    // _Frame and hold an image the size of the frame.
                    if (frame.FrameType == 6)
                    {
                        Assert.Equal(frame.FrameID, ((frmFrameEdit)shown).mFrame.FrameID);
                        continue;
                    }
                    Assert.Equal(frame.FrameID, Ui.Field<tbFrame>(shown, "_Frame").FrameID);
                    Assert.Equal(new Size(frame.Width, frame.Height), size);
                }
            }
        }
    }
}
