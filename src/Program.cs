/*
 * Starts either the background data-file update form or the main notebook window, chosen by the
 * command-line switches.
 */
using System;
using System.Windows.Forms;

namespace Velnetix.NewWordList
{
    static class Program
    {
        /// <summary>
        /// 命令行开关：/default 直接打开默认生词本；/update 在后台更新数据文件，成功后退出
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            // /update wins when both switches are given. The update form gets the stored data
            // version and whether that version has notebooks.
            if (Array.IndexOf(args, "/update") >= 0)
            {
                string version = SettingHelper.ReciteDataVersion;
                Application.Run(new HotFixFrm(version, VocaFrm.HasNotebookUnit(version), backgroundupdate: true));
            }
            else
                Application.Run(VocaFrm.GetInstance(true, Array.IndexOf(args, "/default") >= 0));
        }
    }
}
