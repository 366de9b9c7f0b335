/*
 * Plain data classes for scan records and server replies. retMsg is the common reply, parsed from
 * JSON: frmFrameEdit treats a Msg of "success" as success, and Login shows Msg as the error text.
 */
namespace DalviTec.Models
{
    public class retMsg
    {
        public int RetCode { get; set; }
        public string Msg { get; set; }
        public object Result { get; set; }
    }

    public class tbStudentInfo
    {
        public string TestNo { get; set; }
    }

    public class tbStudentTestNo
    {
        public string PaperId { get; set; }
    }

    public class tbScanPageItem
    {
        public string PageId { get; set; }
        public string PaperId { get; set; }
        public string ImageName { get; set; }
        public int PageNo { get; set; }
    }

    public class tbSubjectiveDetail
    {
        public string QuestionsId { get; set; }
    }

    public class tbCourse
    {
    }

    public class tbScanOption
    {
    }

    public class tbScanGeneralInfo
    {
    }
}
