/*
 * Template models. An objective layout is made of groups holding questions, which hold option
 * boxes, plus columns, linked by grpID, QuestionsID and colID. Option coordinates are relative to
 * their group, and RectHelper.GetRectByModels adds the group position and an offset to place them.
 * tbObjectiveQuestions are the question rows edited per frame.
 */
using System.Collections.Generic;
using System.Linq;

namespace DalviTec.Models
{
    /// <summary>
    /// 客观题框的布局，每个成员是一个 JSON 列表
    /// </summary>
    public class tbFrameSetting
    {
        public object lsObjectiveGrp { get; set; }
        public object lsObjectQuts { get; set; }
        public object lsOption { get; set; }
        public object lsCols { get; set; }
    }

    /// <summary>
    /// 题组
    /// </summary>
    public class tbObjectiveGrp
    {
        public string grpID { get; set; }
        public string grpName { get; set; }
        public string ExamCourseId { get; set; }
        public int SerialNo { get; set; }
        public int PageNo { get; set; }
        public int X { get; set; }
        public int Y { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
        public int OptionCount { get; set; }
        public int VerticalSpacing { get; set; }
        public int HorizontalSpacing { get; set; }
        /// <summary>
        /// Quts and Options start as empty lists, so SetVerAndHorizSpace works on a fresh group
        /// without null checks.
        /// </summary>
        public List<tbObjectQuts> Quts { get; set; } = new List<tbObjectQuts>();

        /// <summary>
        /// 由第一题选项的 X 间距得出水平间距，由各题第一个选项的 Y 间距得出垂直间距
        /// </summary>
        public void SetVerAndHorizSpace()
        {
            var first = Quts.FirstOrDefault();
            // Average X step over the first question's options, truncated by integer division: X
            // values 10, 40, 70 and 101 give (101-10)/3 = 30. Fewer than two options give 0.
            HorizontalSpacing = first != null && first.Options.Count > 1 ? (first.Options.Last().X - first.Options[0].X) / (first.Options.Count - 1) : 0;
            // Questions without options are skipped, so an empty question does not change the step
            // count.
            var firsts = Quts.Where(q => q.Options.Count > 0).Select(q => q.Options[0]).ToList();
            // First options at Y 5, 35 and 65 give (65-5)/2 = 30. Only the first and last are
            // used, so the lists are expected in position order; a last entry above the first
            // gives a negative spacing.
            VerticalSpacing = firsts.Count > 1 ? (firsts.Last().Y - firsts[0].Y) / (firsts.Count - 1) : 0;
        }
    }

    /// <summary>
    /// 题目
    /// </summary>
    public class tbObjectQuts
    {
        public string QuestionsID { get; set; }
        public string grpID { get; set; }
        public string QuestionsName { get; set; }
        public int SerialNo { get; set; }
        public int PageNo { get; set; }
        public int OptionCount { get; set; }
        public int IsVertical { get; set; }
        public int X { get; set; }
        public int Y { get; set; }
        public List<tbOption> Options { get; set; } = new List<tbOption>();
    }

    /// <summary>
    /// 列
    /// </summary>
    public class tbCols
    {
        public string colID { get; set; }
        public string grpID { get; set; }
        public int SerialNo { get; set; }
        public int isFirst { get; set; }
        public int PageNo { get; set; }
        public int X { get; set; }
        public int Y { get; set; }
    }

    /// <summary>
    /// 选项框，X、Y 相对于题组
    /// </summary>
    public class tbOption
    {
        public string OptionID { get; set; }
        public string OptionName { get; set; }
        public string grpID { get; set; }
        public string colID { get; set; }
        public string QuestionsID { get; set; }
        public int SerialNo { get; set; }
        public int PageNo { get; set; }
        public int isFirst { get; set; }
        public int X { get; set; }
        public int Y { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
    }

    /// <summary>
    /// 客观题
    /// </summary>
    public class tbObjectiveQuestions
    {
        public string QuestionsID { get; set; }
        public string QuestionsName { get; set; }
        public string ExamCourseId { get; set; }
        /// <summary>
        /// Matches tbFrame.FrameID; the question list form filters on it.
        /// </summary>
        public string FrameId { get; set; }
        /// <summary>
        /// When rows are generated, this continues from the largest serial already saved for the
        /// exam course.
        /// </summary>
        public int SerialNo { get; set; }
        public int OptionCount { get; set; }
        /// <summary>
        /// 1 means vertical; the check box in frmObjectiveGrp writes 1 or 0.
        /// </summary>
        public int IsVertical { get; set; }
        public int ValueType { get; set; }
        public int IsFrame { get; set; }
        public int PageNo { get; set; }
    }

    public class tbTplImg
    {
        public string PathId { get; set; }
        /// <summary>
        /// Kept as text: frmMain compares it with tbFrame.PageNo converted to a string and uses it
        /// as the template image key.
        /// </summary>
        public string PageNo { get; set; }
        public string TmplPath { get; set; }
    }

    /// <summary>
    /// 模板信息：FrameBase 与 TmplImgePath 各为一个 JSON 列表
    /// </summary>
    public class tbTplInfo
    {
        public object FrameBase { get; set; }
        public object TmplImgePath { get; set; }
    }

    /// <summary>
    /// 上传一页模板图片
    /// </summary>
    public class CreateTmplImgPathInput
    {
        public string ExamCourseId { get; set; }
        public string PageNo { get; set; }
        public string TmplPath { get; set; }
    }
}
