/*
 * Gives the current user's application data folder, as reported by Environment.GetFolderPath.
 */
using System;

namespace Velnetix.Ehc.Core
{
    public static class IOUtility
    {
        /// <summary>
        /// 当前用户的应用程序数据目录
        /// </summary>
        public static string AppDataDir
        {
            get { return Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData); }
        }
    }
}
