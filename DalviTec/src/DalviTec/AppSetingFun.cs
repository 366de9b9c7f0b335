/*
 * Reads and writes appSettings entries, either in the executable's own configuration file or in
 * the current user's file, and opens the file anew on each call.
 */
using System.Configuration;

namespace DalviTec
{
    /// <summary>
    /// 读写程序配置文件的 appSettings
    /// </summary>
    public class AppSetingFun
    {
        /// <summary>
        /// Returns null when the key is absent; values written by UpdateAppConfigByUser are not
        /// seen here, because only the executable's file is opened.
        /// </summary>
        public static string GetAppConfig(string strKey)
        {
            // 每次读文件：Mono 的 RefreshSection 不会重新载入已改写的配置
            return ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None).AppSettings.Settings[strKey]?.Value;
        }

        /// <summary>
        /// 写入（新增或替换）程序自身配置文件中的键
        /// </summary>
        public static void UpdateAppConfig(string newKey, string newValue)
        {
            Save(ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None), newKey, newValue);
        }

        /// <summary>
        /// 写入（新增或替换）当前用户配置文件中的键
        /// </summary>
        public static void UpdateAppConfigByUser(string newKey, string newValue)
        {
            Save(ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.PerUserRoamingAndLocal), newKey, newValue);
        }

        private static void Save(Configuration config, string newKey, string newValue)
        {
            // Removing first turns the Add into a replacement; Remove on a missing key does
            // nothing.
            config.AppSettings.Settings.Remove(newKey);
            config.AppSettings.Settings.Add(newKey, newValue);
            config.Save(ConfigurationSaveMode.Modified);
            ConfigurationManager.RefreshSection("appSettings");
        }
    }
}
