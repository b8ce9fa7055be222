/*
 * Builds the main window. Before any controls exist, it makes sure a usable data file is in place:
 * it copies the base file on first run, or shows HotFixFrm when the stored data version differs
 * from the assembly version. It then points the browser control at the local HTML templates,
 * exposes the form to page script as window.external, and restores the saved window size. Finally
 * it opens either the default notebook or the home page. OnLoad later hooks the browser's
 * NewWindow3 event where the control has an ActiveX instance.
 */
using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using System.Windows.Forms;
using Velnetix.Ehc.UI.Controls;
using Velnetix.NewWordList.Properties;
using SkyDriveSyncUtil;

namespace Velnetix.NewWordList
{
    /// <summary>
    /// VocaFrm的构造部分：页面通过window.external调用本窗体的公共方法
    /// </summary>
    [PermissionSet(SecurityAction.Demand, Name = "FullTrust")]
    [ComVisible(true)]
    public partial class VocaFrm
    {
        // DWebBrowserEvents2 of the browser control's ActiveX instance, and its NewWindow3 event.
        private static readonly Guid DWebBrowserEvents2 = new Guid("34A715A0-6587-11D0-924A-0020AFC7AC4D");
        private const int DISPID_NEWWINDOW3 = 273;

        private delegate void NewWindow3Handler(ref object ppDisp, ref bool Cancel, uint dwFlags, string bstrUrlContext, string bstrUrl);

        private VocaFrm(bool checkUpdate, bool toDefaultNotebook)
        {
            // 数据文件在InitializeComponent打开计时器之前检查：更新对话框显示时页面还没有加载
            _checkUpdate = checkUpdate;
            // CheckDataFile reads _checkUpdate, so the assignment above has to come first.
            CheckDataFile();

            InitializeComponent();

            string templateDir = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "Template");
            _homeUri = new Uri(Path.Combine(templateDir, "VocaHome.html"));
            _wordListUri = new Uri(Path.Combine(templateDir, "WordList.html"));
            wbMain.ObjectForScripting = this;

            _movingHelper = new FormMover(this, pnlTitle);
            _resizeHelper = new FormStretcher(this);
            _resizeHelper.ResizeFinish += ResizeHelper_ResizeFinish;
            // The designer size is kept before any saved size overrides it.
            _defaultWindowSize = Size;
            // Both saved values must be positive; while either is still the default 0, the
            // designer size stays.
            if (Settings.Default.lastWidth > 0 && Settings.Default.lastHeight > 0)
                Size = new Size(Settings.Default.lastWidth, Settings.Default.lastHeight);

            _proxy = new NWLSyncProxy();
            _chroOralph = true;
            _ascOrDesc = false;
            notebookCurrentPage = 1;

            currentDefaultNotebook = SettingHelper.DefaultNotebook;
            _currentNotebookList = new NoteBookUnitList();

            if (toDefaultNotebook)
                GotoDefaultBookunit();
            else
                GotoVocaHome();
        }

        /// <summary>
        /// 第一次启动时从基础数据文件复制用户数据文件；数据文件来自旧版本时先运行HotFixFrm更新它
        /// </summary>
        private void CheckDataFile()
        {
            // ToString(3) gives major.minor.build, for example 3.0.1. This is the form stored in
            // ReciteDataVersion and compared below.
            string version = Assembly.GetExecutingAssembly().GetName().Version.ToString(3);
            if (!File.Exists(SettingHelper.ReciteDataFile))
            {
                Directory.CreateDirectory(Path.GetDirectoryName(SettingHelper.ReciteDataFile));
                // ReciteDataVersion is written only after the copy succeeds; if File.Copy throws,
                // the version stays unset.
                File.Copy(SettingHelper.RicteBaseFile, SettingHelper.ReciteDataFile);
                SettingHelper.ReciteDataVersion = version;
            }
            else if (_checkUpdate && SettingHelper.ReciteDataVersion != version)
            {
                using (HotFixFrm hotFix = new HotFixFrm(SettingHelper.ReciteDataVersion, HasNotebookUnit(SettingHelper.ReciteDataVersion)))
                {
                    // 更新失败时数据文件和版本保持原样，下次启动时再更新；没有生词本的旧数据文件本窗体打不开，程序退出
                    if (hotFix.ShowDialog() != DialogResult.OK && !HasNotebookUnit(SettingHelper.ReciteDataVersion))
                        Environment.Exit(1);
                }
            }
        }

        /// <summary>
        /// Data files newer than 2.1 have notebooks (the same rule as HotFixFrm.HandleDataFile).
        /// </summary>
        internal static bool HasNotebookUnit(string dataVersion)
        {
            Version v;
            // Example: "2.2" gives true, "2.1" false, "1.5" false and "3.0" true. An empty or
            // unparsable version, such as "2", gives false.
            return Version.TryParse(dataVersion, out v) && (v.Major >= 3 || (v.Major > 1 && v.Minor > 1));
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // Only the browser control of the program's home platform has an ActiveX instance
            // whose NewWindow3 event can be handled; Mono's control has none and says so.
            object activeX;
            try
            {
                activeX = wbMain.ActiveXInstance;
            }
            catch (NotSupportedException)
            {
                activeX = null;
            }
            // No NewWindow3 handler is attached when the control has no ActiveX instance.
            if (activeX != null)
                ComEventsHelper.Combine(activeX, DWebBrowserEvents2, DISPID_NEWWINDOW3, new NewWindow3Handler(OnNewWindow3));
        }
    }
}
