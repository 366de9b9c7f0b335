/*
 * Sends requests to the server named by the "svrPath" app setting and gives back the reply as a
 * string, or as a stream for images. Each method that talks to that server builds a new HttpClient
 * into the thread-static field, sets a 30-minute timeout, the base address and a bearer token,
 * then blocks on .Result. The token comes from the caller's UserToken or from the "access_token"
 * setting. A non-200 reply is wrapped into a retMsg with RetCode -1 and serialized through
 * TxtToJson.GetJson. Exceptions are returned as text instead of being thrown, so every result has
 * the same string type.
 */
using DalviTec.Models;
using Flurl;
using Flurl.Http;
using log4net;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Text;

namespace DalviTec
{
    public class HttpClientJson
    {
        // One client per thread, so concurrent calls do not share its headers or base address.
        [ThreadStatic]
        private static HttpClient _httpClient;

        //WebMVC api接口
        public static string SendByHttpClienttoApi(string apiName, UserToken userToken, Dictionary<string, string> parameters)
        {
            // Posts to apiName relative to svrPath with the caller's token. Only an exact 200
            // returns the raw body; any other status, even 201 or 204, takes the retMsg path.
            Stopwatch stopwatch = new Stopwatch();
            try
            {
                stopwatch.Start();
                _httpClient = new HttpClient();
                _httpClient.Timeout = TimeSpan.FromMinutes(30);
                _httpClient.BaseAddress = new Uri(AppSetingFun.GetAppConfig("svrPath"));
                // A null userToken throws here, and the catch below returns that exception's text.
                _httpClient.DefaultRequestHeaders.Add("Authorization", "Bearer " + userToken.access_token);
                HttpResponseMessage response = null;
                // A null dictionary sends a POST with no body; otherwise each pair becomes a form
                // field, e.g. {"id":"5"} is sent as the body id=5.
                if (parameters == null)
                {
                    response = _httpClient.PostAsync(apiName, null).Result;
                }
                else
                {
                    HttpContent content = new FormUrlEncodedContent(parameters);
                    response = _httpClient.PostAsync(apiName, content).Result;
                }
                stopwatch.Stop();
                if (response.StatusCode.Equals(HttpStatusCode.OK))
                {
                    return response.Content.ReadAsStringAsync().Result;
                }
                else
                {
                    var retMsgM = new retMsg
                    {
                        RetCode = -1,
                        Msg = response.Content.ReadAsStringAsync().Result
                    };

                    // For example, a 404 with body "not found" returns indented JSON of a retMsg
                    // whose RetCode is -1 and whose Msg is "not found".
                    return TxtToJson.GetJson(retMsgM);
                }
            }
            catch (Exception ex)
            {
                // Blocking on .Result wraps failures in AggregateException, so InnerException
                // usually holds the real cause, such as a timeout cancellation, and its ToString
                // is what the caller receives.
                return (ex.InnerException ?? ex).ToString();
            }
        }

        //WebMVC api接口
        public static string SendByHttpClienttoApi(string apiName)
        {
            // Same flow as the overload above, but it never sends a body and reads the token from
            // the "access_token" setting.
            Stopwatch stopwatch = new Stopwatch();
            stopwatch.Start();
            try
            {
                _httpClient = new HttpClient();
                _httpClient.Timeout = TimeSpan.FromMinutes(30);
                _httpClient.BaseAddress = new Uri(AppSetingFun.GetAppConfig("svrPath"));
                _httpClient.DefaultRequestHeaders.Add("Authorization", "Bearer " + AppSetingFun.GetAppConfig("access_token"));
                HttpResponseMessage response = null;

                response = _httpClient.PostAsync(apiName, null).Result;
                stopwatch.Stop();
                if (response.StatusCode.Equals(HttpStatusCode.OK))
                {
                    return response.Content.ReadAsStringAsync().Result;
                }
                else
                {
                    var retMsgM = new retMsg
                    {
                        RetCode = -1,
                        Msg = response.Content.ReadAsStringAsync().Result
                    };

                    return TxtToJson.GetJson(retMsgM);
                }
            }
            catch (Exception ex)
            {
                return (ex.InnerException ?? ex).ToString();
            }
        }

        //WebAPI-Json接口
        public static string SendByHttpClienttoApi(string apiName, object obj)
        {
            try
            {
                Stopwatch stopwatch = new Stopwatch();
                HttpContent content;
                stopwatch.Start();
                // The object is serialized before the client is built, so a serialization failure
                // is returned as exception text without any request being sent.
                content = new StringContent(JsonConvert.SerializeObject(obj), Encoding.UTF8, "application/json");
                _httpClient = new HttpClient();
                _httpClient.Timeout = TimeSpan.FromMinutes(30);
                _httpClient.BaseAddress = new Uri(AppSetingFun.GetAppConfig("svrPath"));
                _httpClient.DefaultRequestHeaders.Add("Authorization", "Bearer " + AppSetingFun.GetAppConfig("access_token"));
                HttpResponseMessage response = _httpClient.PostAsync(apiName, content).Result;
                if (response.StatusCode.Equals(HttpStatusCode.OK))
                {
                    return response.Content.ReadAsStringAsync().Result;
                }
                else
                {
                    var retMsgM = new retMsg
                    {
                        RetCode = -1,
                        Msg = response.Content.ReadAsStringAsync().Result
                    };
                    stopwatch.Stop();
                    return TxtToJson.GetJson(retMsgM);
                }
            }
            catch (Exception ex)
            {
                return (ex.InnerException ?? ex).ToString();
            }
        }

        //WebAPI接口
        public static Stream GetImageByHttpClienttoApi(string apiName)
        {
            try
            {
                // Returns the response body as an open stream that the caller must dispose.
                // GetStreamAsync throws on a non-success status, so both HTTP errors and network
                // failures come back as null here, not as error text.
                Stopwatch stopwatch = new Stopwatch();
                stopwatch.Start();
                _httpClient = new HttpClient();
                _httpClient.Timeout = TimeSpan.FromMinutes(30);
                _httpClient.BaseAddress = new Uri(AppSetingFun.GetAppConfig("svrPath"));
                _httpClient.DefaultRequestHeaders.Add("Authorization", "Bearer " + AppSetingFun.GetAppConfig("access_token"));
                Stream stream = _httpClient.GetStreamAsync(apiName).Result;
                stopwatch.Stop();
                return stream;
            }
            catch (Exception)
            {
                return null;
            }
        }

        public static string SendByFlurlApi(string apiName, object obj)
        {
            try
            {
                Stopwatch stopwatch = new Stopwatch();
                stopwatch.Start();

                // Flurl appends apiName to svrPath as a path segment, adds the bearer token, posts
                // obj as JSON and reads the body. Flurl throws on non-2xx replies by default, so
                // error statuses return exception text here rather than a retMsg.
                var res = AppSetingFun.GetAppConfig("svrPath")
                            .AppendPathSegment(apiName)
                            .WithOAuthBearerToken(AppSetingFun.GetAppConfig("access_token"))
                            .PostJsonAsync(obj)
                            .ReceiveString()
                            .Result;

                stopwatch.Stop();
                return res;
            }
            catch (Exception ex)
            {
                return (ex.InnerException ?? ex).ToString();
            }
        }

        public static string UpLoadFilesApi(string apiName, List<CreateTmplImgPathInput> obj)
        {
            try
            {
                Stopwatch stopwatch = new Stopwatch();
                stopwatch.Start();

                // Hands the base address, apiName and the list to UpLoadFileTest.BatchUpLoadFiles
                // and returns its string unchanged.
                string upres = new UpLoadFileTest().BatchUpLoadFiles(AppSetingFun.GetAppConfig("svrPath"), apiName, obj);

                stopwatch.Stop();
                return upres;
            }
            catch (Exception ex)
            {
                return (ex.InnerException ?? ex).ToString();
            }
        }

        /// <summary>
        /// Fetches an arbitrary url with no Authorization header and returns the body whatever the
        /// status code is.
        /// </summary>
        public static string GetHttpAddressContent(string url)
        {
            Stopwatch stopwatch = new Stopwatch();
            stopwatch.Start();
            string rtMeg = string.Empty;
            try
            {
                _httpClient = new HttpClient();
                _httpClient.Timeout = TimeSpan.FromMinutes(30);
                _httpClient.BaseAddress = new Uri(url);
                // With BaseAddress set to url, the empty relative path resolves to url itself.
                rtMeg = _httpClient.GetAsync("").Result.Content.ReadAsStringAsync().Result;
                stopwatch.Stop();
            }
            catch (Exception ex)
            {
                return (ex.InnerException ?? ex).ToString();
            }
            return rtMeg;
        }
    }
}
