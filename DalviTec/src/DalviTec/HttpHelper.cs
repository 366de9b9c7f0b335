/*
 * Sends a GET request to item.URL and returns the status code with the whole body as bytes. Error
 * statuses that come with a response are returned the same way rather than thrown.
 */
using System.IO;
using System.Net;
using System.Text;

namespace DalviTec
{
    public class HttpItem
    {
        public string URL { get; set; }
        public Encoding Encoding { get; set; }
        public ResultType ResultType { get; set; }
    }

    public class HttpResult
    {
        public HttpStatusCode StatusCode { get; set; }
        public byte[] ResultByte { get; set; }
    }

    /// <summary>
    /// 发送 GET 请求，返回状态码与内容
    /// </summary>
    public class HttpHelper
    {
        public HttpResult GetHtml(HttpItem item)
        {
            HttpResult result = new HttpResult();
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(item.URL);
            HttpWebResponse response;
            try
            {
                response = (HttpWebResponse)request.GetResponse();
            }
            catch (WebException ex) when (ex.Response != null)
            {
                response = (HttpWebResponse)ex.Response;
            }
            // Disposing the response also closes its stream.
            using (response)
            using (MemoryStream ms = new MemoryStream())
            {
                response.GetResponseStream().CopyTo(ms);
                result.StatusCode = response.StatusCode;
                result.ResultByte = ms.ToArray();
            }
            return result;
        }
    }
}
