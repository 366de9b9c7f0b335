/*
 * Wraps two template calls of the server API for objective questions: each sends a request through
 * HttpClientJson and parses the reply text as a retMsg. Reading turns the reply's Result into a
 * question list, and saving reports whether RetCode is 0.
 */
using DalviTec.Models;
using System.Collections.Generic;

namespace DalviTec.Units
{
    /// <summary>
    /// 模板客观题的服务端接口
    /// </summary>
    public class TplInfo
    {
        public static List<tbObjectiveQuestions> GetObjectiveQuestionsByExamCourseId(string examCourseId)
        {
            retMsg result = TxtToJson.GetModel<retMsg>(HttpClientJson.SendByHttpClienttoApi($"api/tpl/GetObjectiveQuestionsByExamCourseId?examCourseId={examCourseId}"));
            return TxtToJson.GetListModel<tbObjectiveQuestions>(result.Result.ToString());
        }

        public static bool CreateOrReplaceObjectiveQuestions(List<tbObjectiveQuestions> list)
        {
            retMsg result = TxtToJson.GetModel<retMsg>(HttpClientJson.SendByHttpClienttoApi("api/tpl/CreateOrReplaceObjectiveQuestions", list));
            return result.RetCode == 0;
        }
    }
}
