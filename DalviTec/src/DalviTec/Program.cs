/*
 * Starts the application. Main logs in with the user name, password and server path from
 * configuration. It opens the main window for the configured ExamCourseId only when Login returns
 * null; otherwise it shows the returned message and exits.
 */
using DalviTec.Domain;
using DalviTec.Forms;
using DalviTec.Models;
using Newtonsoft.Json;
using PellaVio.Models;
using System;
using System.Windows.Forms;

namespace DalviTec
{
    static class Program
    {
        /// <summary>
        /// 登录后打开主窗口；登录失败时提示服务端的消息并退出
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            string error = Login();
            if (error != null)
            {
                MessageBox.Show(error, "登录失败");
                return;
            }
            Application.Run(new frmMain(AppSetingFun.GetAppConfig("ExamCourseId")));
        }

        /// <summary>
        /// 登录并保存令牌；成功返回 null，否则返回要提示的消息
        /// </summary>
        internal static string Login()
        {
            string ret = UserImp.Login(AppSetingFun.GetAppConfig("UserName"), AppSetingFun.GetAppConfig("Password"), AppSetingFun.GetAppConfig("svrPath"));
            try
            {
                // The reply is tried as a token first; a non-empty access_token is stored in the
                // executable's configuration file.
                UserToken token = TxtToJson.GetModel<UserToken>(ret);
                if (!string.IsNullOrEmpty(token?.access_token))
                {
                    AppSetingFun.UpdateAppConfig("access_token", token.access_token);
                    return null;
                }
                string msg = TxtToJson.GetModel<retMsg>(ret).Msg;
                try
                {
                    // Msg may itself be JSON with an error_description; when it is not, or the
                    // description is null, Msg is shown as it is.
                    return TxtToJson.GetModel<ErrorMsg>(msg)?.error_description ?? msg;
                }
                catch (JsonException)
                {
                    return msg;
                }
            }
            catch (JsonException)
            {
                // A reply that is not JSON at all is returned verbatim as the message.
                return ret;
            }
        }
    }
}
