/*
 * Tests the objective-question editor end to end against the exam server. Each test recreates
 * frame FRM_T_OBJ with no questions, opens frmObjective on its cut of template page 1, and drives
 * it by calling its private handlers and window procedure through reflection. Draw boxes a block
 * of bubbles and answers the group dialog that the timer tick opens. The assertions then compare
 * the DrawRectangle control's lists with the questions and frame setting the server returns. Forms
 * opened by a test are kept in a list and disposed before the frame is reset again.
 */
using CutImage;
using DalviTec.Forms;
using DalviTec.Models;
using DalviTec.Units;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace DalviTec.Tests
{
    /// <summary>
    /// The objective-question editor on a frame of its own (FRM_T_OBJ, FRM_OBJ01's rectangle), emptied around each test.
    /// </summary>
    public class ObjectiveTests : IDisposable
    {
        /// <summary>
        /// Course is the one ServerTests uses, so both classes read and write the same template; Id
        /// names the frame these tests own.
        /// </summary>
        const string Course = ServerTests.Course, Id = "FRM_T_OBJ";
        // Rows 1-5 and 6-10 of the template's objective block (4 bubbles each), in frame coordinates.
        static readonly Rectangle Left = Rectangle.FromLTRB(55, 4, 265, 212), Right = Rectangle.FromLTRB(350, 4, 560, 212);
        /// <summary>
        /// Every form Open shows is added here so Dispose can free it, including the second editor
        /// opened to check reloading.
        /// </summary>
        readonly List<Form> forms = new List<Form>();

        /// <summary>
        /// xUnit builds a new instance for each test, so login and Reset run before every test and
        /// Dispose after it.
        /// </summary>
        public ObjectiveTests()
        {
            Ui.Login();
            Reset();
        }

        public void Dispose()
        {
            // Forms are disposed before the reset, so no open editor is left showing groups the
            // server no longer has.
            forms.ForEach(f => f.Dispose());
            Reset();
        }

        static void Reset()
        {
            // Page 1, at (100, 640), 580 by 220 pixels; Open cuts exactly this rectangle out of
            // the page image.
            tbFrame frame = new tbFrame { FrameID = Id, FrameName = "客观题测试", ExamCourseId = Course, FrameType = 5, PageNo = 1, SerialNo = 9, X = 100, Y = 640, Width = 580, Height = 220 };
            HttpClientJson.SendByFlurlApi("api/tpl/CreateFrame", new List<tbFrame> { frame });
            // Removes this frame's objective questions, so groups and questions drawn by an
            // earlier test don't carry over.
            HttpClientJson.SendByHttpClienttoApi("api/tpl/ClearObjectiveQuestions?frameId=" + Id);
        }

        /// <summary>
        /// Template and setting fields hold JSON as objects; L parses their text into a typed list.
        /// </summary>
        static List<T> L<T>(object json) => TxtToJson.GetListModel<T>(json.ToString());

        /// <summary>
        /// Single throws unless the template has exactly one frame with this id.
        /// </summary>
        static tbFrame ServerFrame() => L<tbFrame>(ServerTests.Template().FrameBase).Single(f => f.FrameID == Id);

        /// <summary>
        /// The frame's Setting is itself JSON; its lsOption and lsObjectiveGrp members are JSON
        /// lists again, read with L.
        /// </summary>
        static tbFrameSetting Setting() => TxtToJson.GetModel<tbFrameSetting>(ServerFrame().Setting.ToString());

        /// <summary>
        /// The server returns the whole course's questions; only those of this frame are kept.
        /// </summary>
        static List<tbObjectiveQuestions> Questions() => TplInfo.GetObjectiveQuestionsByExamCourseId(Course).FindAll(q => q.FrameId == Id);

        // As a double-click does: the frame as the server has it, and its part of template page 1.
        frmObjective Open()
        {
            // The frame is read back from the server rather than taken from Reset, so the editor
            // gets what is stored, setting included.
            tbFrame frame = ServerFrame();
            // PageNo is a string here, so page 1 is matched as "1".
            tbTplImg page = L<tbTplImg>(ServerTests.Template().TmplImgePath).Single(p => p.PageNo == "1");
            using (Stream s = HttpClientJson.GetImageByHttpClienttoApi($"api/tpl/GetTmplImg?id={page.PathId}&pageNo=1"))
            using (Bitmap bmp = new Bitmap(s))
            {
                // The image is cut with the frame's own X, Y, Width and Height, so editor
                // coordinates are frame coordinates, as Left and Right assume.
                frmObjective frm = new frmObjective { _Frame = frame, image = RectHelper.Cut(bmp, new Rectangle(frame.X, frame.Y, frame.Width, frame.Height)) };
                forms.Add(frm);
                // Forms open before Show are remembered, so only a notice opened by this editor is
                // waited for.
                List<Form> old = Application.OpenForms.Cast<Form>().ToList();
                frm.Show();
                // The loading notice closes.
                WaitNoticeCloses(old);
                return frm;
            }
        }

        // Waits until no wait notice but those in old is open.
        static void WaitNoticeCloses(IEnumerable<Form> old = null) =>
            Assert.True(SpinWait.SpinUntil(() => { Application.DoEvents(); return !Application.OpenForms.Cast<Form>().Except(old ?? new Form[0]).Any(f => f.GetType().Name == "WaitForm"); }, 5000));

        /// <summary>
        /// drawRectangle1 is a private field of the form, read through reflection.
        /// </summary>
        static DrawRectangle Dr(frmObjective frm) => Ui.Field<DrawRectangle>(frm, "drawRectangle1");

        /// <summary>
        /// Calls a private event handler by name with a null sender and empty arguments.
        /// </summary>
        static void Handler(Form frm, string name) => Ui.Call(frm, name, null, EventArgs.Empty);

        /// <summary>
        /// Reading c.Handle creates the window if needed; the made Message goes straight to the
        /// protected WndProc.
        /// </summary>
        static void Send(Control c, int msg, int w, int l) => Ui.Call(c, "WndProc", Message.Create(c.Handle, msg, (IntPtr)w, (IntPtr)l));

        // A click as the window gets it (under Mono a press also takes the keyboard focus if the control can have it).
        static void Click(DrawRectangle dr, Point p, bool right = false)
        {
            // Win32 button-down then button-up messages (left or right), with the button flag in
            // wParam and the point packed into lParam: y in the high word and x in the low, so
            // (10, 20) gives 20 << 16 | 10 = 1310730.
            Send(dr, right ? 0x204 : 0x201, right ? 2 : 1, p.Y << 16 | p.X);
            Send(dr, right ? 0x205 : 0x202, 0, p.Y << 16 | p.X);
        }

        // A key as the message loop hands it to the focused control: preprocessing, then the window.
        static void Press(Form frm, Keys k)
        {
            // With no active child the form itself gets the key.
            Control c = frm.ActiveControl ?? frm;
            // A key-down message with the key code in wParam.
            Message m = Message.Create(c.Handle, 0x100, (IntPtr)(int)k, IntPtr.Zero);
            // If preprocessing such as command-key handling consumes the key, the window procedure
            // is skipped, as in the message loop.
            if (c.PreProcessControlMessage(ref m) != PreProcessControlState.MessageProcessed)
                Ui.Call(c, "WndProc", m);
        }

        /// <summary>
        /// Calls the form's own KeyDown or KeyUp handler directly, whichever control has the focus.
        /// </summary>
        static void Key(Form frm, Keys k, bool down) => Ui.Call(frm, down ? "frmObjective_KeyDown" : "frmObjective_KeyUp", frm, new KeyEventArgs(k));

        // 框选 (if off), a drag over r, then the timer's tick; answer gets its dialog. Returns the dialog's row count.
        static int Draw(frmObjective frm, Rectangle r, bool newDraw, Action<frmObjectiveGrp> answer)
        {
            DrawRectangle dr = Dr(frm);
            // Sets the new-draw box first; the first test checks that the control's IsNewDraw
            // follows it.
            Ui.Field<CheckBox>(frm, "chkNewDraw").Checked = newDraw;
            // The handler is called only when drawing is off; other tests call it again after
            // drawing, before clicking a group.
            if (!dr.isDraw)
                Handler(frm, "button18_Click");
            // Press at the top-left corner, move and release at the bottom-right, all with the
            // left button.
            Ui.Call(dr, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, r.X, r.Y, 0));
            Ui.Call(dr, "OnMouseMove", new MouseEventArgs(MouseButtons.Left, 0, r.Right, r.Bottom, 0));
            Ui.Call(dr, "OnMouseUp", new MouseEventArgs(MouseButtons.Left, 1, r.Right, r.Bottom, 0));
            // Stays -1 if no group dialog opens.
            int rows = -1;
            // The tick opens frmObjectiveGrp modally; Ui.Modal hands it over, and the row count is
            // read before answer runs, so it is what the dialog offered.
            Ui.Modal(() => Handler(frm, "timer1_Tick"), f => { rows = ((frmObjectiveGrp)f).dgvList.Rows.Count; answer((frmObjectiveGrp)f); });
            return rows;
        }

        /// <summary>
        /// Confirms the group dialog.
        /// </summary>
        static void Ok(frmObjectiveGrp f) => Handler(f, "btnOK_Click");

        /// <summary>
        /// Compares the server's question ids for this frame with the control's, ignoring order.
        /// </summary>
        static void SameQuestions(DrawRectangle dr) => Assert.Equal(Questions().Select(q => q.QuestionsID).OrderBy(s => s), dr.lsObjectQuts.Select(q => q.QuestionsID).OrderBy(s => s));

        /// <summary>
        /// Two pixels in from the first group's stored X and Y; the tests click here to select that
        /// group.
        /// </summary>
        static Point Gap(DrawRectangle dr) => new Point(dr.lsObjectiveGrp[0].X + 2, dr.lsObjectiveGrp[0].Y + 2);

        [Fact]
        public void DrawnGroupsAreSavedAndLoadAgain()
        {
            // After Reset the editor starts with no groups.
            frmObjective frm = Open();
            DrawRectangle dr = Dr(frm);
            Assert.Empty(dr.lsObjectiveGrp);
            Assert.Equal(Ui.Field<CheckBox>(frm, "chkNewDraw").Checked, dr.IsNewDraw);

            // Each block offers 5 rows, one per question; the second draw has new-draw off.
            Assert.Equal(5, Draw(frm, Left, true, Ok));
            Assert.Equal(5, Draw(frm, Right, false, Ok));
            Assert.Equal(new[] { "组1", "组2" }, dr.lsObjectiveGrp.Select(g => g.grpName));
            SameQuestions(dr);
            Assert.All(Questions(), q => Assert.Equal(4, q.OptionCount));
            // Eight columns: two groups of four bubbles.
            Assert.Equal(8, dr.lsCols.Count);
            // Forty options, 10 questions by 4, numbered 1 to 40 across both groups in draw order.
            Assert.Equal(Enumerable.Range(1, 40).Select(n => n.ToString()), dr.lsOption.Select(o => o.OptionName));
            // The rectangle map holds exactly one entry per group and per option, 2 + 40 = 42
            // keys.
            Assert.Equal(dr.lsObjectiveGrp.Select(g => g.grpID).Concat(dr.lsOption.Select(o => o.OptionID)).OrderBy(s => s), dr.lsSelectRect.Keys.OrderBy(s => s));
            // Each option's rectangle lies inside its group's rectangle.
            Assert.All(dr.lsOption, o => Assert.True(dr.lsSelectRect[o.grpID].Contains(dr.lsSelectRect[o.OptionID])));
            // The 40 options are also stored in the frame's setting on the server.
            Assert.Equal(40, L<tbOption>(Setting().lsOption).Count);

            // A second editor loads the same frame from the server and must rebuild the same
            // rectangles and all 10 questions.
            DrawRectangle again = Dr(Open());
            Assert.Equal(dr.lsSelectRect.OrderBy(p => p.Key), again.lsSelectRect.OrderBy(p => p.Key));
            Assert.Equal(10, again.lsObjectQuts.Count);
        }

        [Fact]
        public void CancellingTheDialogRemovesTheDrawnBox()
        {
            frmObjective frm = Open();
            // The dialog still offers 5 rows, but cancelling leaves neither a rectangle nor a
            // question.
            Assert.Equal(5, Draw(frm, Left, true, f => Handler(f, "btnCancel_Click")));
            Assert.Empty(Dr(frm).lsSelectRect);
            Assert.Empty(Questions());
        }

        [Fact]
        public void DeleteRemovesTheSelectedGroupAndClearEmptiesTheFrame()
        {
            frmObjective frm = Open();
            DrawRectangle dr = Dr(frm);
            Draw(frm, Left, true, Ok);
            Draw(frm, Right, true, Ok);
            Handler(frm, "button18_Click");
            // Deleting with no group selected only shows one message box.
            Assert.Equal(new[] { "未选中组！" }, Ui.Modal(() => Handler(frm, "button2_Click"), DialogResult.Yes));

            Click(dr, Gap(dr));
            // With the server out of reach the error is shown and the group stays.
            string svr = AppSetingFun.GetAppConfig("svrPath");
            // Nothing listens on loopback port 1, so the delete's server call fails.
            AppSetingFun.UpdateAppConfig("svrPath", "http://127.0.0.1:1");
            try
            {
                // Two message boxes: the confirmation and the error.
                Assert.Equal(2, Ui.Modal(() => Handler(frm, "button2_Click"), DialogResult.Yes).Count);
            }
            finally
            {
                // Restored in finally so later tests reach the server even if the assertion fails.
                AppSetingFun.UpdateAppConfig("svrPath", svr);
            }
            Assert.Equal(2, dr.lsObjectiveGrp.Count);

            // With the server back, the selected first group is deleted.
            Ui.Modal(() => Handler(frm, "button2_Click"), DialogResult.Yes);
            SameQuestions(dr);
            Assert.Equal(new[] { "组2" }, dr.lsObjectiveGrp.Select(g => g.grpName));
            // 21 rectangles are left: the remaining group and its 5 by 4 options.
            Assert.Equal(21, dr.lsSelectRect.Count);
            Assert.Single(L<tbObjectiveGrp>(Setting().lsObjectiveGrp));

            // Clearing empties the server's questions, the control's rectangles and the setting's
            // options.
            Assert.Contains("清空完成！", Ui.Modal(() => Handler(frm, "button4_Click"), DialogResult.Yes));
            Assert.Empty(Questions());
            Assert.Empty(dr.lsSelectRect);
            Assert.Empty(L<tbOption>(Setting().lsOption));
            // No wait notice is left open.
            WaitNoticeCloses();
        }

        [Fact]
        public void AlignUsesTheFirstGroupsSpacing()
        {
            frmObjective frm = Open();
            DrawRectangle dr = Dr(frm);
            Draw(frm, Left, true, Ok);
            Draw(frm, Right, true, Ok);
            // The last option of the second group is pushed off the grid by (3, 2) before
            // aligning.
            string moved = dr.lsOption.Last().OptionID;
            dr.lsSelectRect[moved] = new Rectangle(dr.lsSelectRect[moved].Location + new Size(3, 2), dr.lsSelectRect[moved].Size);
            Handler(frm, "btnAlign_Click");
            // Spacing comes from the first group only; both must be positive.
            int h = dr.lsObjectiveGrp[0].HorizontalSpacing, v = dr.lsObjectiveGrp[0].VerticalSpacing;
            Assert.True(h > 0 && v > 0);
            foreach (tbObjectiveGrp g in dr.lsObjectiveGrp)
            {
                // Each group is laid out from its own first option: with h = 40 and v = 20,
                // question 2, option 3 must sit at (a.X + 120, a.Y + 40).
                Rectangle a = dr.lsSelectRect[g.Quts[0].Options[0].OptionID];
                for (int q = 0; q < g.Quts.Count; q++)
                    for (int i = 0; i < g.Quts[q].Options.Count; i++)
                        Assert.Equal(new Point(a.X + h * i, a.Y + v * q), dr.lsSelectRect[g.Quts[q].Options[i].OptionID].Location);
            }
        }

        [Fact]
        public void ValueTypeFromTheGroupsMenuReachesTheServerAndTheList()
        {
            frmObjective frm = Open();
            DrawRectangle dr = Dr(frm);
            Draw(frm, Left, true, Ok);
            Handler(frm, "button18_Click");
            // A right click on the selected group opens the value-type menu.
            Click(dr, Gap(dr), true);
            ContextMenuStrip menu = Ui.Field<ContextMenuStrip>(frm, "cMenuVeluType");
            Assert.True(menu.Visible);
            // The menu's header item carries the clicked group's name.
            Assert.Equal("组1", menu.Items["tsmtGroupName"].Text);
            // The menu item writes the value type to the server and reports it in one message box,
            // answered OK.
            Assert.Equal(new[] { "更新成功！" }, Ui.Modal(() => Ui.Field<ToolStripMenuItem>(frm, "tFToolStripMenuItem").PerformClick(), DialogResult.OK));
            menu.Close();
            // With one group drawn, every question of the frame now has value type 2.
            Assert.All(Questions(), q => Assert.Equal(2, q.ValueType));

            List<string> rows = null;
            // The list dialog shows each question's name and value type; it is read, then closed.
            Ui.Modal(() => Handler(frm, "button3_Click"), f =>
            {
                rows = ((frmObjectiveList)f).dgvList.Rows.Cast<DataGridViewRow>().Select(r => r.Cells["QuestionsName"].Value + " " + r.Cells["ValueType"].Value).ToList();
                f.Close();
            });
            // Rows must follow the questions' SerialNo order.
            Assert.Equal(Questions().OrderBy(q => q.SerialNo).Select(q => q.QuestionsName + " 2"), rows);
        }

        [Fact]
        public void ArrowKeysMoveTheSelectionCtrlStopsCarryingOptionsAndSaveCloses()
        {
            frmObjective frm = Open();
            DrawRectangle dr = Dr(frm);
            Draw(frm, Left, true, Ok);
            Handler(frm, "button18_Click");
            // Selects the group; the rectangles are copied so later moves can be measured.
            Click(dr, Gap(dr));
            Dictionary<string, Rectangle> before = dr.lsSelectRect.ToDictionary(p => p.Key, p => p.Value);
            // Right arrow moves the group and every option one pixel right, since options move
            // with their group.
            Press(frm, Keys.Right);
            Assert.All(before, p => Assert.Equal(p.Value.X + 1, dr.lsSelectRect[p.Key].X));

            int paints = 0;
            dr.Paint += (s, e) => paints++;
            // Pending paints are flushed before counting, so only paints caused by the key event
            // are counted.
            bool Repaints(Keys k, bool down)
            {
                Application.DoEvents();
                paints = 0;
                Key(frm, k, down);
                Application.DoEvents();
                return paints > 0;
            }
            // Pressing Ctrl must repaint and switch the label to the mode where options stop
            // moving with the group.
            Assert.True(Repaints(Keys.Control | Keys.ControlKey, true)); // with the option letters
            Assert.Equal("选项同步移动模式取消", Ui.Field<Label>(frm, "lblSyncModel").Text);
            // With Ctrl held, Down moves only the selected rectangle, strGUID, by one pixel; the
            // options keep their Y.
            Key(frm, Keys.Control | Keys.Down, true);
            Assert.Equal(before[dr.strGUID].Y + 1, dr.lsSelectRect[dr.strGUID].Y);
            Assert.All(dr.lsOption, o => Assert.Equal(before[o.OptionID].Y, dr.lsSelectRect[o.OptionID].Y));
            // Releasing Ctrl repaints, turns synchronised moving back on and clears the label.
            Assert.True(Repaints(Keys.ControlKey, false));
            Assert.True(dr.IsSycnMove);
            Assert.Equal("", Ui.Field<Label>(frm, "lblSyncModel").Text);

            // Saving asks whether to close; Yes hides the editor.
            Assert.Equal(new[] { "保存成功，是否关闭？" }, Ui.Modal(() => Handler(frm, "button1_Click"), DialogResult.Yes));
            Assert.False(frm.Visible);
            // The saved group carries the one-pixel move to the right.
            Assert.Equal(before[dr.lsObjectiveGrp[0].grpID].X + 1, L<tbObjectiveGrp>(Setting().lsObjectiveGrp)[0].X);
            // No wait notice is left open.
            WaitNoticeCloses();
        }
    }
}
