namespace DalviTec
{
    /// <summary>
    /// 模板框. FrameType: 4 考号区域, 5 客观题, 6 普通框, 7 选做题. Setting holds the layout JSON, "" when none.
    /// </summary>
    public class tbFrame
    {
        public string FrameID { get; set; }
        public string FrameName { get; set; }
        public string ExamCourseId { get; set; }
        public int FrameType { get; set; }
        public int PageNo { get; set; }
        public int SerialNo { get; set; }
        public int X { get; set; }
        public int Y { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
        public object Setting { get; set; } = "";
    }
}
