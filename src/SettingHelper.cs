/*
 * Reads and writes notebook settings in the NewWordList section of an ini file under the app-data
 * folder. It also builds the paths of the per-user data file and of the base data file shipped
 * next to the executing assembly.
 */
using System.IO;
using System.Reflection;
using Velnetix.Ehc.Core;

namespace Velnetix.NewWordList
{
    /// <summary>
    /// 生词本的设置和数据文件路径，设置保存在用户目录下的ini文件中
    /// </summary>
    public static class SettingHelper
    {
        private const string Section = "NewWordList";

        private static ConfigManager Config
        {
            // A new ConfigManager is made on every access, so each read or write goes through a
            // fresh instance and nothing is held between calls.
            get { return new ConfigManager(Path.Combine(IOUtility.AppDataDir, "NewWordList", "config", "Setting.ini"), false); }
        }

        private static string GetValue(string key)
        {
            // Starts as empty, so a key that GetValue does not fill comes back as an empty string.
            string value = string.Empty;
            Config.GetValue(Section, key, ref value);
            return value;
        }

        /// <summary>
        /// 默认生词本的GUID，没有设置时为空字符串
        /// </summary>
        public static string DefaultNotebook
        {
            get { return GetValue("DefaultNotebook"); }
            set { Config.SetValue(Section, "DefaultNotebook", value); }
        }

        /// <summary>
        /// 用户数据文件所对应的程序版本
        /// </summary>
        public static string ReciteDataVersion
        {
            get { return GetValue("ReciteDataVersion"); }
            set { Config.SetValue(Section, "ReciteDataVersion", value); }
        }

        /// <summary>
        /// 用户数据文件
        /// </summary>
        public static string ReciteDataFile
        {
            get { return Path.Combine(IOUtility.AppDataDir, "NewWordList", "data", "ReciteData.sdf"); }
        }

        /// <summary>
        /// 随程序发布的基础数据文件，由Data\schema.sql生成
        /// </summary>
        public static string RicteBaseFile
        {
            // Resolved from the executing assembly's folder, not the working directory, so the
            // path does not depend on where the program was launched from.
            get { return Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "Data", "ReciteBase.sdf"); }
        }
    }
}
