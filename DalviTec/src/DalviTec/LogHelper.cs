/*
 * Error logging through log4net. The static constructor loads the configuration once before first
 * use, and every call writes to the logger named "logerror".
 */
using log4net;
using System;

namespace DalviTec
{
    /// <summary>
    /// 错误日志，输出位置见配置文件的 log4net 节
    /// </summary>
    public class LogHelper
    {
        private static readonly ILog logerror;

        static LogHelper()
        {
            log4net.Config.XmlConfigurator.Configure();
            logerror = LogManager.GetLogger("logerror");
        }

        public static void ErrorLog(object msg, Exception ex)
        {
            logerror.Error(msg, ex);
        }
    }
}
