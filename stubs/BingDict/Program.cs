// Stand-in for the dictionary host program (BingDict.exe). It is not a dictionary:
// started with "/hw=<word>", it appends the argument line with a timestamp to
// <ApplicationData>/NewWordList/log/dict.log and shows the requested word in a small window.
using System;
using System.IO;
using System.Windows.Forms;

namespace BingDictStandIn
{
    internal static class Program
    {
        private const string HeadwordSwitch = "/hw=";

        [STAThread]
        private static void Main(string[] args)
        {
            string argumentLine = string.Join(" ", args);
            AppendToLog(argumentLine);

            string headword = argumentLine.StartsWith(HeadwordSwitch, StringComparison.OrdinalIgnoreCase)
                ? argumentLine.Substring(HeadwordSwitch.Length)
                : argumentLine;

            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(CreateWindow(headword));
        }

        private static void AppendToLog(string argumentLine)
        {
            try
            {
                string logDir = Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                    "NewWordList", "log");
                Directory.CreateDirectory(logDir);
                string line = DateTime.UtcNow.ToString("o") + "\t"
                    + argumentLine.Replace("\r", "\\r").Replace("\n", "\\n") + Environment.NewLine;
                File.AppendAllText(Path.Combine(logDir, "dict.log"), line);
            }
            catch (IOException) { }
            catch (UnauthorizedAccessException) { }
        }

        private static Form CreateWindow(string headword)
        {
            var form = new Form
            {
                Text = "Dictionary (stand-in)",
                ClientSize = new System.Drawing.Size(320, 90),
                StartPosition = FormStartPosition.CenterScreen,
            };
            form.Controls.Add(new Label
            {
                Text = string.IsNullOrEmpty(headword) ? "(no word given)" : headword,
                Dock = DockStyle.Fill,
                TextAlign = System.Drawing.ContentAlignment.MiddleCenter,
                Font = new System.Drawing.Font(System.Drawing.FontFamily.GenericSansSerif, 14f),
            });
            return form;
        }
    }
}
