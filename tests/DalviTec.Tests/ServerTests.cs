/*
 * Exercises the client's server calls: login and role lookups, frame and page upload and download,
 * objective question storage, and loading and filling a ScanPaper for the shared course. Server
 * state outlives each test and is shared with ObjectiveTests through Course. Each test logs in
 * first and makes sure an objective question exists, since the scan grid's columns come from the
 * course's questions. Template, Pages and Frames unwrap the server's JSON for the assertions.
 */
using CutImage;
using DalviTec.Domain;
using DalviTec.Models;
using DalviTec.Models.DTO;
using DalviTec.Units;
using RecOmr.Entity;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using Xunit;

namespace DalviTec.Tests
{
    /// <summary>
    /// Jobs that talk to the exam server (the stand-in at svrPath); state there is shared by all tests.
    /// </summary>
    public class ServerTests
    {
        /// <summary>
        /// Shared with ObjectiveTests, which places its frame in this course's template.
        /// </summary>
        internal const string Course = "EC2026MATH01";

        public ServerTests()
        {
            // Each test gets a new instance, so this question is re-sent every time;
            // TplInfoCreatesAndReadsBackQuestions shows that re-sending an id leaves one record.
            Ui.Login();
            // at least one objective question, so the scan grid has an answer column
            TplInfo.CreateOrReplaceObjectiveQuestions(new List<tbObjectiveQuestions> { new tbObjectiveQuestions { QuestionsID = "SCANQ1", QuestionsName = "S1", ExamCourseId = Course, FrameId = "FRM_T_SCAN" } });
        }

        internal static tbTplInfo Template()
        {
            // The template arrives wrapped in retMsg; its Result holds the template's own JSON.
            retMsg ret = TxtToJson.GetModel<retMsg>(HttpClientJson.SendByHttpClienttoApi($"api/tpl/GetTempleByExamCourseId?examCourseId={Course}"));
            return TxtToJson.GetModel<tbTplInfo>(ret.Result.ToString());
        }

        internal static List<tbTplImg> Pages() => TxtToJson.GetListModel<tbTplImg>(Template().TmplImgePath.ToString());

        internal static List<tbFrame> Frames() => TxtToJson.GetListModel<tbFrame>(Template().FrameBase.ToString());

        static string Png(int width, int height)
        {
            // A random name in the temp folder keeps uploads apart; the file is left there.
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".png");
            using (Bitmap bmp = new Bitmap(width, height)) bmp.Save(path, ImageFormat.Png);
            return path;
        }

        [Fact]
        public void LoginGivesATokenOrTheServersError()
        {
            string svr = AppSetingFun.GetAppConfig("svrPath");
            // The right password yields token JSON with a non-empty access_token.
            Assert.NotEmpty(TxtToJson.GetModel<UserToken>(UserImp.Login("admin", "admin123", svr)).access_token);
            // A wrong password yields a retMsg with RetCode -1 and the server's message instead.
            retMsg wrong = TxtToJson.GetModel<retMsg>(UserImp.Login("admin", "wrong", svr));
            Assert.Equal(-1, wrong.RetCode);
            Assert.Contains("用户名或密码错误", wrong.Msg);
        }

        [Fact]
        public void ModuleTreeAndRolesComeForTheTokensUser()
        {
            // Reuses the token stored in the app config, which the constructor's login set up.
            UserToken token = new UserToken { access_token = AppSetingFun.GetAppConfig("access_token") };
            Assert.Contains("系统管理员", TxtToJson.GetModel<retMsg>(UserImp.GetModuleTreeByUserId(token)).Result.ToString());
            Assert.Contains("模板制作", TxtToJson.GetModel<retMsg>(UserImp.GetModuleTreeByUserIdV1(token)).Result.ToString());
            // An unknown token is refused with RetCode -1.
            retMsg denied = TxtToJson.GetModel<retMsg>(HttpClientJson.SendByHttpClienttoApi("api/Act/GetUserOwnedRoles", new UserToken { access_token = "bad" }, null));
            Assert.Equal(-1, denied.RetCode);

            // Calls from several threads at once each go with their own token.
            int wrong = 0;
            // Twenty calls run at once, even ones with the good token and odd ones with the bad;
            // each reply must be a JSON object whose RetCode is 0 exactly for the good token, and
            // mismatches are counted with Interlocked.
            System.Threading.Tasks.Parallel.For(0, 20, i =>
            {
                string ret = HttpClientJson.SendByHttpClienttoApi("api/Act/GetUserOwnedRoles", i % 2 == 0 ? token : new UserToken { access_token = "bad" }, null);
                if (!ret.StartsWith("{") || (TxtToJson.GetModel<retMsg>(ret).RetCode == 0) != (i % 2 == 0))
                    System.Threading.Interlocked.Increment(ref wrong);
            });
            Assert.Equal(0, wrong);
        }

        [Fact]
        public void FramesAndPagesGoUpAndComeBack()
        {
            tbFrame frame = new tbFrame { FrameID = "FRM_T_FLURL", FrameName = "测试框", ExamCourseId = Course, FrameType = 6, PageNo = 1, X = 1, Y = 2, Width = 30, Height = 40 };
            // CreateFrame goes through the Flurl sender and must answer success; the frame then
            // reads back with its height.
            Assert.Equal("success", TxtToJson.GetModel<retMsg>(HttpClientJson.SendByFlurlApi("api/tpl/CreateFrame", new List<tbFrame> { frame })).Msg);
            Assert.Equal(40, Frames().Single(n => n.FrameID == frame.FrameID).Height);

            string png = Png(64, 48);
            // The PNG is uploaded as page 9 of the course.
            string up = HttpClientJson.UpLoadFilesApi("api/tpl/CreateTmplImgPath", new List<CreateTmplImgPathInput> { new CreateTmplImgPathInput { ExamCourseId = Course, PageNo = "9", TmplPath = png } });
            Assert.Equal(0, TxtToJson.GetModel<retMsg>(up).RetCode);
            tbTplImg page = Pages().Single(n => n.PageNo == "9");
            // The server keeps only the uploaded file's name.
            Assert.Equal(Path.GetFileName(png), page.TmplPath);

            // The page downloads at its uploaded size, both as a Bitmap and through OpenCV reading
            // the same URL.
            using (Stream stream = HttpClientJson.GetImageByHttpClienttoApi($"api/tpl/GetTmplImg?id={page.PathId}&pageNo=9"))
            using (Bitmap bmp = new Bitmap(stream))
                Assert.Equal(new Size(64, 48), bmp.Size);
            using (OpenCvSharp.Mat mat = ImageImp.ReadPaperImg(AppSetingFun.GetAppConfig("svrPath") + $"/api/tpl/GetTmplImg?id={page.PathId}&pageNo=9"))
                Assert.Equal(48, mat.Rows);
        }

        [Fact]
        public void TplInfoCreatesAndReadsBackQuestions()
        {
            tbObjectiveQuestions q = new tbObjectiveQuestions { QuestionsID = Guid.NewGuid().ToString("N"), QuestionsName = "T1", ExamCourseId = Course, FrameId = "FRM_T_TPL", OptionCount = 4 };
            Assert.True(TplInfo.CreateOrReplaceObjectiveQuestions(new List<tbObjectiveQuestions> { q }));
            q.ValueType = 2;
            // Sending the same id again replaces the record, so Single finds it with the new value
            // type.
            Assert.True(TplInfo.CreateOrReplaceObjectiveQuestions(new List<tbObjectiveQuestions> { q }));
            Assert.Equal(2, TplInfo.GetObjectiveQuestionsByExamCourseId(Course).Single(n => n.QuestionsID == q.QuestionsID).ValueType);
        }

        [Fact]
        public void ScanPaperLoadsTheCourse()
        {
            List<tbObjectiveQuestions> questions = TplInfo.GetObjectiveQuestionsByExamCourseId(Course);
            // A lower-case course id still loads.
            ScanPaper sp = new ScanPaper(Course.ToLower(), new Container());

            // The grid has TestNo and PaperID, then one column per question in the server's order.
            Assert.Equal(new[] { "TestNo", "PaperID" }.Concat(questions.Select(n => n.QuestionsName)), sp.DgvOmrList.Columns.Cast<System.Windows.Forms.DataGridViewColumn>().Select(c => c.Name));
            Assert.Equal(Pages().Count, sp.TabPaperPage.TabPages.Count);
            Assert.Equal(sp.TplImages["1"].Width, sp.LsPictureBox["1"].Image.Width);
            Assert.Equal(Frames().Count, sp.LsFrame.Count);
            // Frames reach the recogniser in the order ScanPaper loaded them, with page 1's
            // template path.
            Assert.Equal(sp.LsFrame.Select(n => n.FrameID), sp.RecOmrObject.TplFrames.Select(n => n.FRAME_ID));
            Assert.Equal(sp.DicTplImg["1"], sp.RecOmrObject.TplFrames[0].TPL_PATH);
            Assert.Equal(questions.Count, sp.RecOmrObject.TplObjectiveQuestions.Count);
            Assert.Equal(4, sp.BarCodeFrame.FrameType);
            Assert.Equal(3, sp.LsStudentInfo.Count);

            // An unknown course makes the constructor throw with the course-missing message.
            Exception ex = Assert.ThrowsAny<Exception>(() => new ScanPaper("NO_SUCH_COURSE", new Container()));
            Assert.Contains("考试科目不存在", ex.Message);
        }

        [Fact]
        public void ScanPaperListsRecognisedPapers()
        {
            ScanPaper sp = new ScanPaper(Course, new Container());
            System.Windows.Forms.Form form = new System.Windows.Forms.Form();
            // The grid is put on a shown form, so its rows and cell styles behave as on screen.
            form.Controls.Add(sp.SplitContainer);
            form.Show();
            // Answer columns are all but TestNo and PaperID.
            int answers = sp.DgvOmrList.Columns.Count - 2;
            // Each result list has the given first answer, then "A" for the rest.
            List<OmrResultEntity> Omr(string first) => Enumerable.Range(0, answers).Select(i => new OmrResultEntity { Omr = i == 0 ? first : "A" }).ToList();
            sp.AddDgvRecResult("20260001", Omr("#"), "P1");
            sp.AddDgvRecResult("20260002", Omr("B"), "P2");
            // A second result for paper P2 doesn't add a row: two rows stay, P2 in row 0 and P1 in
            // row 1.
            sp.AddDgvRecResult("20260002", Omr("C"), "P2");
            Assert.Equal(2, sp.DgvOmrList.Rows.Count);
            Assert.Equal("P2", sp.DgvOmrList.Rows[0].Cells[1].Value);
            // Paper P1's first answer "#" is shaded pink; row 0's first answer is light blue.
            Assert.Equal(Color.Pink, sp.DgvOmrList.Rows[1].Cells[2].Style.BackColor);
            Assert.Equal(Color.LightBlue, sp.DgvOmrList.Rows[0].Cells[2].Style.BackColor);

            sp.PaperOmrResault["P1"] = new List<OmrResultEntity> { new OmrResultEntity { Omr = "#" }, new OmrResultEntity { Omr = "" }, new OmrResultEntity { Omr = "A" }, new OmrResultEntity { Omr = "B" } };
            // Of "#", "", "A" and "B", two are counted, giving 50.0; the rate is also kept in
            // OmrRecRate.
            Assert.Equal(50.0, sp.RecognitionRate());
            Assert.Equal(50.0, sp.OmrRecRate);

            string scan = Png(50, 40);
            sp.LsScanPageItem["PG1"] = new tbScanPageItem { PageId = "PG1", PaperId = "P1", ImageName = scan, PageNo = 1 };
            sp.DgvOmrList.ClearSelection();
            // No row has paper NONE, so nothing is selected and page 1 keeps the template image,
            // 1754 high.
            sp.FindAndSelectedDgvRecOmrRow("NONE");
            Assert.Empty(sp.DgvOmrList.SelectedRows);
            Assert.Equal(1754, sp.LsPictureBox["1"].Image.Height);
            // Paper P1 selects its row and page 1 shows its scanned page, 50 by 40.
            sp.FindAndSelectedDgvRecOmrRow("P1");
            Assert.True(sp.DgvOmrList.Rows[1].Selected);
            Assert.Equal(new Size(50, 40), sp.LsPictureBox["1"].Image.Size);
        }
    }
}
