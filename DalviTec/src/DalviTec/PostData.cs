using DalviTec.Domain;
using DalviTec.Models;
using Emgu.CV;
using Flurl;
using Flurl.Http;
using log4net;
using log4net.Config;
using Newtonsoft.Json;
using System;
using System.IO.Compression;
using System.Management;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Cryptography;
using System.Windows.Forms;
using Fenvalin.RabbitMQ;

namespace DalviTec
{
    /// <summary>
    /// Kind of payload a request body is built from.
    /// </summary>
    public enum PostDataType
    {

        /// <summary>
        /// 处理字符
        /// </summary>
        String,

        /// <summary>
        /// 处理Byte[]
        /// </summary>
        Byte,

        /// <summary>
        /// 处理文件
        /// </summary>
        FilePath
    }

    /// <summary>
    /// Form in which a response body is handed back to the caller.
    /// </summary>
    public enum ResultType
    {
        /// <summary>
        /// 以字符串形式返回
        /// </summary>
        String,

        /// <summary>
        /// 以Byte[]形式返回
        /// </summary>
        Byte,
    }

    /// <summary>
    /// Form in which response cookies are handed back to the caller.
    /// </summary>
    public enum ResultCookieType
    {
        /// <summary>
        /// 以字符串形式返回
        /// </summary>
        String,

        /// <summary>
        /// 将 CookieCollection 转换成 CookieContainer
        /// </summary>
        CookieCollection,
    }
}
