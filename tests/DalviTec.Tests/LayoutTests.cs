/*
 * Checks DrawRectangle's layout editing on a small two-group layout, OmrDrawRectangle's
 * right-click frame menu, and frmObjective's private add methods, which are reached through
 * reflection. Option X and Y are offsets from their group's corner: O11 at (10,10) in G1 at
 * (100,100) appears in lsSelectRect as (110,110). Each case builds a fresh layout, so moves made
 * in one case do not carry into another.
 */
using CutImage;
using DalviTec.Forms;
using DalviTec.Models;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace DalviTec.Tests
{
    public class LayoutTests
    {
        static tbOption Opt(string id, string grp, string col, string q, int x, int y) =>
            new tbOption { OptionID = id, grpID = grp, colID = col, QuestionsID = q, X = x, Y = y, Width = 30, Height = 20 };

        /// <summary>
        /// G1 at (100,100): Q1 and Q2, options 50 apart across and 40 down, one of Q2's askew;
        /// G2 at (100,300): Q3 with uneven options.
        /// </summary>
        static DrawRectangle Layout()
        {
            DrawRectangle dr = new DrawRectangle(new Container()) { Size = new Size(600, 600), Image = new Bitmap(600, 600) };
            dr.lsObjectiveGrp = new List<tbObjectiveGrp>
            {
                new tbObjectiveGrp { grpID = "G1", X = 100, Y = 100, Width = 200, Height = 100 },
                new tbObjectiveGrp { grpID = "G2", X = 100, Y = 300, Width = 200, Height = 60 },
            };
            dr.lsObjectQuts = new List<tbObjectQuts>
            {
                new tbObjectQuts { QuestionsID = "Q1", grpID = "G1" },
                new tbObjectQuts { QuestionsID = "Q2", grpID = "G1" },
                new tbObjectQuts { QuestionsID = "Q3", grpID = "G2" },
            };
            dr.lsCols = new List<tbCols> { new tbCols { colID = "C1", grpID = "G1" }, new tbCols { colID = "C2", grpID = "G1" }, new tbCols { colID = "C3", grpID = "G2" }, new tbCols { colID = "C4", grpID = "G2" } };
            dr.lsOption = new List<tbOption>
            {
                Opt("O11", "G1", "C1", "Q1", 10, 10), Opt("O12", "G1", "C2", "Q1", 60, 10),
                Opt("O21", "G1", "C1", "Q2", 10, 50), Opt("O22", "G1", "C2", "Q2", 63, 52),
                Opt("O31", "G2", "C3", "Q3", 10, 12), Opt("O32", "G2", "C4", "Q3", 45, 15),
            };
            // AddRect runs after all the lists are set and builds the absolute rectangles from
            // them, so O22's offset (63,52) in G1 becomes (163,152).
            dr.AddRect();
            return dr;
        }

        [Fact]
        public void AlineByFirstGroupUsesTheFirstGroupsSpacing()
        {
            DrawRectangle dr = Layout();
            // G1's first options set the spacing, 50 across (O11 to O12) and 40 down (Q1 to Q2).
            // The askew O22 therefore snaps to (100+10+50, 100+10+40) = (160,150).
            dr.AlineByFirstGroup();
            Assert.Equal(new Rectangle(160, 150, 30, 20), dr.lsSelectRect["O22"]);
            // G2 keeps its first option O31 (offset 10,12) as its anchor but takes G1's spacing.
            // O32 moves from offset (45,15) to (60,12), which is (160,312) on the image.
            Assert.Equal(new Rectangle(160, 312, 30, 20), dr.lsSelectRect["O32"]);
            Assert.Equal(60, dr.dicOption["O32"].X);
            Assert.Equal(50, dr.lsObjectiveGrp[0].HorizontalSpacing);
            Assert.Equal(40, dr.lsObjectiveGrp[0].VerticalSpacing);
        }

        [Fact]
        public void MoveRegionCarriesTheGroupsOptionsUnlessSyncIsOff()
        {
            DrawRectangle dr = Layout();
            dr.selectRect("G1");
            dr.MoveRegion(Keys.Right);
            // With sync on, one step right moves G1 and its option O12 (160 to 161) but leaves
            // G2's O31 at 110.
            Assert.Equal(101, dr.dicObjectiveGrp["G1"].X);
            Assert.Equal(161, dr.lsSelectRect["O12"].X);
            Assert.Equal(110, dr.lsSelectRect["O31"].X);

            dr.IsSycnMove = false;
            dr.MoveRegion(Keys.Down);
            // With sync off, G1 moves down to 101 while O12 keeps its image row of 110.
            Assert.Equal(101, dr.dicObjectiveGrp["G1"].Y);
            Assert.Equal(110, dr.lsSelectRect["O12"].Y);

            // A vertical question's options give the question its X and their columns their Y.
            dr.dicObjectQuts["Q3"].IsVertical = 1;
            dr.selectRect("G2");
            dr.MoveRegion(Keys.Right);
            // Sync is still off, so G2 moves to X 101 while its options keep their image
            // positions. O32's offset drops from 45 to 44, which matches Q3's new X, and C4 takes
            // O32's Y of 15.
            Assert.Equal((44, 15), (dr.dicObjectQuts["Q3"].X, dr.dicCols["C4"].Y));
        }

        [Fact]
        public void AtHalfZoomDragsAndArrowKeysMoveInImagePixels()
        {
            DrawRectangle dr = Layout();
            dr.initZoom = 0.5;
            dr.selectRect("O11");
            // O11 (110,110,30,20) shows at (55,55,15,10); a 5-pixel drag there is 10 image pixels.
            Ui.Call(dr, "OnMouseMove", new MouseEventArgs(MouseButtons.None, 0, 62, 60, 0));
            // Move, down, move, up replays a 5-pixel left drag, from x 62 to 67, inside O11's
            // shown rectangle.
            Ui.Call(dr, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, 62, 60, 0));
            Ui.Call(dr, "OnMouseMove", new MouseEventArgs(MouseButtons.Left, 0, 67, 60, 0));
            Ui.Call(dr, "OnMouseUp", new MouseEventArgs(MouseButtons.Left, 1, 67, 60, 0));
            Assert.Equal(new Rectangle(120, 110, 30, 20), dr.lsSelectRect["O11"]);
            // The drag moves the rest of G1 as well: O12 goes from 160 to 170 and O22 from 163 to
            // 173.
            Assert.Equal(new Point(170, 110), dr.lsSelectRect["O12"].Location);
            Assert.Equal(new Point(173, 152), dr.lsSelectRect["O22"].Location);

            dr.MoveRegion(Keys.Right);
            // At this zoom an arrow step is still one image pixel, and SelectRect stays equal to
            // the stored rectangle.
            Assert.Equal(new Rectangle(121, 110, 30, 20), dr.SelectRect);
            Assert.Equal(dr.SelectRect, dr.lsSelectRect["O11"]);
            // An arrow key the control gets itself moves the stored region too.
            Ui.Call(dr, "OnPreviewKeyDown", new PreviewKeyDownEventArgs(Keys.Down));
            Assert.Equal(new Rectangle(121, 111, 30, 20), dr.lsSelectRect["O11"]);
            Assert.Equal(dr.SelectRect, dr.lsSelectRect["O11"]);
        }

        [Fact]
        public void OmrContextMenuSelectsTheFramePicked()
        {
            OmrDrawRectangle omr = new OmrDrawRectangle(new Container()) { Size = new Size(300, 300) };
            omr.lsFrame = new List<tbFrame> { new tbFrame { FrameID = "F1", FrameName = "框一" } };
            omr.lsSelectRect["F1"] = new Rectangle(10, 10, 100, 100);
            // Releasing the right button at (50,50), inside F1's rectangle, builds the menu, and
            // its first item carries F1's FrameName.
            Ui.Call(omr, "OnMouseUp", new MouseEventArgs(MouseButtons.Right, 1, 50, 50, 0));
            ContextMenuStrip cms = Ui.Field<ContextMenuStrip>(omr, "cms");
            Assert.Equal("框一", cms.Items[0].Text);
            // Clicking that item selects F1: strGUID becomes its FrameID and SelectRect becomes
            // its stored rectangle.
            Ui.Call(omr, "CmsSelectedItem", cms, new ToolStripItemClickedEventArgs(cms.Items[0]));
            cms.Close();
            Assert.Equal("F1", omr.strGUID);
            Assert.Equal(new Rectangle(10, 10, 100, 100), omr.SelectRect);
        }

        [Fact]
        public void FrmObjectiveAddRulesFollowTheirComments()
        {
            frmObjective frm = new frmObjective { _Frame = new tbFrame { PageNo = 1, ExamCourseId = "E" } };
            DrawRectangle dr = (DrawRectangle)typeof(frmObjective).GetField("drawRectangle1", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(frm);
            object Call(string name, params object[] args) => typeof(frmObjective).GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(frm, args);

            dr.lsObjectiveGrp.Add(new tbObjectiveGrp { grpID = "OLD", SerialNo = 3 });
            // The new group's name takes the serial that follows the existing group's 3.
            Call("addObjectiveGrp", "G", new Rectangle(100, 100, 300, 200));
            Assert.Equal("组4", dr.dicObjectiveGrp["G"].grpName);

            frm.dicObjectiveQuestions = new Dictionary<string, tbObjectiveQuestions>
            {
                ["Q2"] = new tbObjectiveQuestions { QuestionsName = "2", SerialNo = 2, OptionCount = 3 },
                ["Q5"] = new tbObjectiveQuestions { QuestionsName = "5", SerialNo = 5, OptionCount = 3 },
                ["QV"] = new tbObjectiveQuestions { QuestionsName = "V", SerialNo = 6, OptionCount = 3 },
                ["QE"] = new tbObjectiveQuestions { QuestionsName = "E", SerialNo = 7, OptionCount = 3 },
            };
            List<int> lsY = new List<int> { 100, 160, 220 };
            // The fourth argument picks a row. A value of 2 takes lsY's second entry, 160, and 5
            // lies past the three entries and gives 320. With a last argument of 1 the value goes
            // to X instead (QV gets X 160). With an empty list, 5 gives Y 250.
            Call("addObjectQuts", "G", "Q2", lsY, 2, 0);
            Call("addObjectQuts", "G", "Q5", lsY, 5, 0);
            Call("addObjectQuts", "G", "QV", lsY, 2, 1);
            Call("addObjectQuts", "G", "QE", new List<int>(), 5, 0);
            Assert.Equal(160, dr.dicObjectQuts["Q2"].Y);
            Assert.Equal(320, dr.dicObjectQuts["Q5"].Y);
            Assert.Equal(160, dr.dicObjectQuts["QV"].X);
            Assert.Equal(250, dr.dicObjectQuts["QE"].Y);

            List<int> lsX = new List<int> { 10, 60 };
            // From a two-entry list, the third column continues the 50-pixel step to 110, and only
            // the first column is marked isFirst.
            string[] cols = Enumerable.Range(0, 3).Select(i => (string)Call("addCols", "G", lsX, 0)).ToArray();
            Assert.Equal(new[] { 10, 60, 110 }, cols.Select(c => dr.dicCols[c].X));
            Assert.Equal(new[] { 1, 0, 0 }, cols.Select(c => dr.dicCols[c].isFirst));

            dr.lsOption.Add(new tbOption { OptionID = "X", grpID = "G", QuestionsID = "Q5", SerialNo = 12 });
            // Option X, already in G with SerialNo 12, makes the new names 13 and 14 and sits at
            // lsOption[0]. Size.Empty gives the 25x17 size; X comes from cols[1] (60) and Y from
            // Q2 (160).
            Call("addOption", "G", "Q2", cols[1], Size.Empty, 0);
            Call("addOption", "G", "Q2", cols[2], new Size(30, 20), 0);
            tbOption first = dr.lsOption[1], second = dr.lsOption[2];
            Assert.Equal(("13", 1, 60, 160, 25, 17), (first.OptionName, first.isFirst, first.X, first.Y, first.Width, first.Height));
            Assert.Equal(("14", 0), (second.OptionName, second.isFirst));
            // The stored rectangle adds G's corner (100,100) to the option's offset (60,160).
            Assert.Equal(new Rectangle(160, 260, 25, 17), dr.lsSelectRect[first.OptionID]);
        }
    }
}
