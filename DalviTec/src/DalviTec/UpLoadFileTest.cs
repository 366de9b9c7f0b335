/*
 * Posts template page images, each with its course id and page number, as one multipart/form-data
 * request authorised with the stored access token, and returns the reply body as text.
 */
using DalviTec.Models;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;

namespace DalviTec
{
    /// <summary>
    /// 以 multipart/form-data 批量上传模板图片
    /// </summary>
    public class UpLoadFileTest
    {
        public string BatchUpLoadFiles(string url, string apiName, List<CreateTmplImgPathInput> files)
        {
            using (HttpClient client = new HttpClient { BaseAddress = new Uri(url) })
            using (MultipartFormDataContent content = new MultipartFormDataContent())
            {
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", AppSetingFun.GetAppConfig("access_token"));
                // Each file adds its three parts in the same order, so the i-th TmplPath goes with
                // the i-th ExamCourseId and PageNo. An empty list posts an empty form.
                foreach (CreateTmplImgPathInput file in files)
                {
                    content.Add(new StringContent(file.ExamCourseId), "ExamCourseId");
                    content.Add(new StringContent(file.PageNo), "PageNo");
                    content.Add(new ByteArrayContent(File.ReadAllBytes(file.TmplPath)), "TmplPath", Path.GetFileName(file.TmplPath));
                }
                // Blocks on both the post and the body read, and returns the body whatever the
                // status code is.
                return client.PostAsync(apiName, content).Result.Content.ReadAsStringAsync().Result;
            }
        }
    }
}
