/*
 * Static helpers for the scanning client. They create random eight-digit codes and Guid-based
 * identifiers, ask before exiting the application, look up a local IP, and save account
 * credentials through AppSetingFun.
 */
using DalviTec.Models;
using System;
using System.Text;
using System.Windows.Forms;
using System.Management;
using System.Security.Cryptography;

namespace DalviTec.Domain
{
    public class sysPubComm
    {
        public static string Get8Digits()
        {
            var bytes = new byte[4];
            var rng = RandomNumberGenerator.Create();
            rng.GetBytes(bytes);
            // The modulo keeps the value in 0–99999999 and D8 left-pads it, so 42 becomes
            // "00000042".
            uint random = BitConverter.ToUInt32(bytes, 0) % 100000000;
            return String.Format("{0:D8}", random);
        }

        public static string GuidTo16String(Guid uid)
        {
            long ticks = 1;
            foreach (var b in uid.ToByteArray())
            {
                // Multiplies (byte+1) over all 16 bytes. The long overflows and wraps silently in
                // the default unchecked context. The current ticks are then subtracted, so a
                // negative result prints as 16 hex digits.
                ticks *= (b + 1);
            }

            return string.Format("{0:x}", ticks - DateTime.Now.Ticks);
        }

        public static long GuidToLongID(Guid uid)
        {
            // Uses only the first 8 of the Guid's 16 bytes.
            return BitConverter.ToInt64(uid.ToByteArray(), 0);
        }
        /// <summary>
        /// 退出系统提示
        /// </summary>
        public static DialogResult Exit()
        {
            //常规退出
            DialogResult dr = System.Windows.Forms.MessageBox.Show("是否确定退出扫描端", " 退出系统", System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Question);
            if (dr == DialogResult.Yes)
            {
                // Exits only on Yes, and either way returns the user's choice.
                System.Windows.Forms.Application.Exit();
                return dr;
            }
            else
            {
                return dr;
            }
        }

        /// <summary>
        /// 获取
        /// </summary>
        /// <returns></returns>
        public static string GetLocalIp()
        {
            // Takes the first resolved address, which may be IPv6 depending on DNS ordering.
            return System.Net.Dns.GetHostEntry(System.Net.Dns.GetHostName()).AddressList[0].ToString();
        }

        public static void SaveActPwd(string name, string pwd)
        {
            AppSetingFun.UpdateAppConfig(name, pwd);
        }

        public static void SaveActPwd(string name, string pwd, bool isSavHist)
        {
            // True behaves like the two-argument overload, and false saves through
            // UpdateAppConfigByUser.
            if (isSavHist)
            {
                AppSetingFun.UpdateAppConfig(name, pwd);
            }
            else
            {
                AppSetingFun.UpdateAppConfigByUser(name, pwd);
            }
        }
    }
}
