/*
 * Logs a user in against a token endpoint and fetches the user's roles and module tree. Login
 * creates a new HttpClient in the shared static field on every call, posts a form-encoded password
 * grant to "/token", and disposes the client before returning. It returns the raw body on HTTP
 * 200, a serialized retMsg with RetCode -1 otherwise, or an exception message. The two module-tree
 * methods pass the token to HttpClientJson.SendByHttpClienttoApi with different routes.
 */
using DalviTec.Models;
using DalviTec.Models.DTO;
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;

namespace DalviTec.Domain
{
    /// <summary>
    /// 用户登录接口
    /// </summary>
    public class UserImp
    {
        /// <summary>
        /// Holds a client only for one Login call, which replaces it at the start and disposes it
        /// before returning.
        /// </summary>
        private static HttpClient _httpClient;
        /// <summary>
        /// 登录方法
        /// </summary>
        /// <param name="name"></param>
        /// <param name="pwd"></param>
        /// <param name="path"></param>
        /// <returns></returns>
        public static string Login(string name, string pwd, string path)
        {
            _httpClient = new HttpClient();
            _httpClient.Timeout = TimeSpan.FromMinutes(30);
            // This runs before the try block, so a path that is not an absolute URI throws
            // UriFormatException straight to the caller.
            _httpClient.BaseAddress = new Uri(path);
            var dict = new System.Collections.Generic.Dictionary<string, string>();
            dict.Add("UserName", name);
            dict.Add("Password", pwd);
            dict.Add("grant_type", "password");
            try
            {
                var req = new System.Net.Http.FormUrlEncodedContent(dict);
                // Because of the leading slash, "/token" resolves from the host root and drops any
                // path in the base address. Blocking on .Result wraps send failures in
                // AggregateException.
                var response = _httpClient.PostAsync("/token", req).Result;

                if (response.StatusCode.Equals(HttpStatusCode.OK))
                {
                    string token = response.Content.ReadAsStringAsync().Result;
                    _httpClient.Dispose();
                    response.Dispose();
                    return token;
                }
                else
                {
                    var retM = new retMsg
                    {
                        RetCode = -1,
                        Msg = response.Content.ReadAsStringAsync().Result
                    };
                    _httpClient.Dispose();
                    response.Dispose();
                    // The error body goes back as text inside retMsg, so callers tell failure
                    // apart by RetCode -1 rather than by an exception.
                    return TxtToJson.GetJson<retMsg>(retM);
                }
            }
            catch (Exception e)
            {
                _httpClient.Dispose();
                // Unwraps at most two levels. For example, AggregateException →
                // HttpRequestException → WebException yields the WebException message.
                var inner = e.InnerException?.InnerException ?? e.InnerException ?? e;
                return inner.Message;
            }
        }
        /// <summary>
        /// 获取用户所有权限
        /// </summary>
        /// <param name="userToken">用户令牌</param>
        /// <returns>权限菜单</returns>
        public static string GetModuleTreeByUserId(UserToken userToken)
        {
            try
            {
                return HttpClientJson.SendByHttpClienttoApi("api/Act/GetUserOwnedRoles", userToken, null);
            }
            catch (Exception e)
            {
                // Returns the full ToString, stack trace included, so on failure callers get plain
                // text instead of the API's response.
                return (e.InnerException ?? e).ToString();
            }
        }

        public static string GetModuleTreeByUserIdV1(UserToken userToken)
        {
            try
            {
                return HttpClientJson.SendByHttpClienttoApi("api/Act/GetModuleTreeByUserId", userToken, null);
            }
            catch (Exception e)
            {
                return (e.InnerException ?? e).ToString();
            }
        }
    }
}
