/*
 * Tests that the word list's dictionary actions start a dictionary process or a page search with
 * the selected headword, and that they append usage lines, by reading log files under the app data
 * folder. OpenWithApple prepares notebook More holding one word and selects it by key "11" before
 * each test acts. EndDictionaries ends the dictionary processes that the first test started,
 * finding them through /proc as children of this test process.
 */
using System.Diagnostics;
using System.IO;
using Velnetix.Ehc.Core;
using Velnetix.NewWordList;
using Xunit;

namespace NewWordList.Tests
{
    public class DictionaryTests
    {
        /// <summary>
        /// Builds a path in the program's log folder. Read returns an empty string for a log that
        /// does not exist yet, so waits can poll before the first line is written.
        /// </summary>
        private static string Log(string name)
        {
            return Path.Combine(IOUtility.AppDataDir, "NewWordList", "log", name);
        }

        private static string Read(string name)
        {
            return File.Exists(Log(name)) ? File.ReadAllText(Log(name)) : "";
        }

        private static VocaFrm OpenWithApple()
        {
            WordTests.Prepare("More");
            WordTests.AddWords("More", "apple");
            VocaFrm frm = WordTests.Open("More");
            // Selects the word by key "11" on the UI thread, so the See-more and search actions
            // have a headword to use.
            Ui.Do(() => frm.GetPhraseSingleSelected("11"));
            return frm;
        }

        /// <summary>Ends the dictionary stand-ins that this test process started, by their id.</summary>
        private static void EndDictionaries()
        {
            // A child of this test process carries this process's id on its status line, for
            // example "PPid:\t4321\n", and the newline keeps 4321 from also matching 43210.
            string parent = "PPid:\t" + Process.GetCurrentProcess().Id + "\n";
            foreach (string dir in Directory.GetDirectories("/proc"))
            {
                int pid;
                // Only numeric entries with a status file are processes, and each must be a child
                // of this process and have the dictionary executable in its command line before it
                // is killed.
                if (int.TryParse(Path.GetFileName(dir), out pid) && File.Exists(Path.Combine(dir, "status"))
                    && File.ReadAllText(Path.Combine(dir, "status")).Contains(parent)
                    && File.ReadAllText(Path.Combine(dir, "cmdline")).Contains("BingDict.exe"))
                    Process.GetProcessById(pid).Kill();
            }
        }

        [Fact]
        public void SeeMoreStartsTheDictionaryWithTheHeadword()
        {
            VocaFrm frm = OpenWithApple();
            try
            {
                Ui.Run(frm.SeeMoreForPhrase);
                // Polls the dictionary log until the headword appears as its hw argument.
                Ui.WaitFor(() => Read("dict.log").Contains("/hw=apple"), 30);
                Ui.Run(frm.SeeMoreForPhraseFromContext);
                // Splitting on newlines gives more than two pieces once a second line is logged:
                // two lines ending in a newline split into three. This shows the context action
                // started the dictionary too.
                Ui.WaitFor(() => Read("dict.log").Split('\n').Length > 2, 30);
            }
            finally
            {
                // Ends the dictionaries even when a wait fails, so no process outlives the test.
                EndDictionaries();
            }
            Assert.Contains("Name=MoreFrom2Click\tQuery=apple", Read("usage.log"));
            Assert.Contains("Name=MoreFromContext\tQuery=apple", Read("usage.log"));

            // Deselects the word. With nothing selected, See more shows a message instead, and the
            // queued OK closes it.
            Ui.Do(() => frm.GetPhraseSelected("11", false));
            Ui.Answer(Ui.Ok);
            Assert.Contains("请点击选择词条！", Ui.Run(frm.SeeMoreForPhrase));
        }

        [Fact]
        public void SearchOnTheWebAsksThePageToOpenTheSearch()
        {
            VocaFrm frm = OpenWithApple();
            lock (Ui.Scripts)
                Ui.Scripts.Clear();

            Ui.Run(frm.SearchPhraseInBing);

            lock (Ui.Scripts)
                Assert.Contains("InvokeScript: eval ('SearchInBing(\"apple\")');", Ui.Scripts);
            Assert.Contains("Name=SearchInBing\tQuery=apple", Read("usage.log"));
        }

        [Fact]
        public void ToolbarClicksGoToTheUsageLog()
        {
            VocaFrm frm = Ui.Start();
            Ui.Do(() => frm.AddToLog("AddNotebook"));
            Assert.Contains("Event.ClientInst\tT=CI.Click", Read("usage.log"));
            Assert.Contains("Name=AddNotebook\tClass=App", Read("usage.log"));
        }
    }
}
