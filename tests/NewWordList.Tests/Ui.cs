using System;
using System.Collections.Generic;
using System.Data.SqlServerCe;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Velnetix.NewWordList;
using Xunit;
using Xunit.Sdk;

[assembly: CollectionBehavior(DisableTestParallelization = true)]
[assembly: NewWordList.Tests.NothingEscapesTheUiLoop]

namespace NewWordList.Tests
{
    /// <summary>
    /// The program's UI thread for the tests: a message loop on an STA thread that holds the main
    /// window, answers the dialogs that a job opens (in the order the test queued the answers) and
    /// records the messages they showed. User data lives in a temporary folder, one per "machine".
    /// </summary>
    static class Ui
    {
        public static readonly string DataRoot = Path.Combine(Path.GetTempPath(), "nwl-tests-" + Guid.NewGuid().ToString("N"));
        public static readonly List<string> Messages = new List<string>();
        public static readonly List<string> Scripts = new List<string>();
        public static readonly List<Exception> Errors = new List<Exception>();

        private static readonly Queue<Func<Form, bool>> _answers = new Queue<Func<Form, bool>>();
        private static readonly HashSet<Form> _answered = new HashSet<Form>();
        private static Control _marshal;

        /// <summary>Starts the UI thread on first use (not in a static constructor: the thread reads
        /// this class's fields, which would wait for that constructor to end).</summary>
        private static void EnsureStarted()
        {
            if (_marshal != null)
                return;
            UseMachine("A");
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(DataRoot, "share"));
            Trace.Listeners.Add(new ScriptListener());
            Application.SetUnhandledExceptionMode(UnhandledExceptionMode.CatchException);
            ManualResetEvent ready = new ManualResetEvent(false);
            Control marshal = null;
            Thread thread = new Thread(delegate()
            {
                Application.ThreadException += (sender, e) => { lock (Errors) Errors.Add(e.Exception); };
                marshal = new Control();
                marshal.CreateControl();
                IntPtr handle = marshal.Handle;
                System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 100 };
                timer.Tick += AnswerDialogs;
                timer.Start();
                ready.Set();
                while (true)
                {
                    try
                    {
                        Application.Run();
                    }
                    catch (Exception ex)
                    {
                        // Mono's loop lets an exception from a timer's Tick through; it would end
                        // this thread silently.
                        lock (Errors)
                            Errors.Add(ex);
                    }
                }
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.IsBackground = true;
            thread.Start();
            ready.WaitOne();
            _marshal = marshal;
        }

        /// <summary>Points the user's app-data folder at the named machine's folder.</summary>
        public static void UseMachine(string name)
        {
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(DataRoot, name));
        }

        /// <summary>Runs the action on the UI thread with another machine's user data, made on
        /// first use as the program's first start makes it; the timers can't tick meanwhile.</summary>
        public static void OnMachine(string name, Action action)
        {
            Do(delegate()
            {
                string home = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
                UseMachine(name);
                try
                {
                    if (!File.Exists(SettingHelper.ReciteDataFile))
                    {
                        Directory.CreateDirectory(Path.GetDirectoryName(SettingHelper.ReciteDataFile));
                        File.Copy(SettingHelper.RicteBaseFile, SettingHelper.ReciteDataFile);
                    }
                    action();
                }
                finally
                {
                    Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", home);
                }
            });
        }

        /// <summary>Runs f on the UI thread; fails after a minute rather than hang the run.</summary>
        public static T Do<T>(Func<T> f)
        {
            EnsureStarted();
            if (!_marshal.InvokeRequired)
                return f();
            IAsyncResult call = _marshal.BeginInvoke(f);
            // A call still waiting after a second is posted again behind another, in case the
            // loop missed its wake-up.
            for (int i = 0; i < 60 && !call.AsyncWaitHandle.WaitOne(1000); i++)
                _marshal.BeginInvoke(new MethodInvoker(delegate() { }));
            Assert.True(call.IsCompleted, "the UI thread is stuck: " + string.Join(" | ", Messages.ToArray()) + " " + string.Join(" | ", Errors.ConvertAll(e => e.Message).ToArray()));
            return (T)_marshal.EndInvoke(call);
        }

        public static void Do(Action a)
        {
            Do(delegate() { a(); return true; });
        }

        public static VocaFrm Main
        {
            get { return Do(() => VocaFrm.GetInstance()); }
        }

        /// <summary>Starts the program as Program.Main does, on a new machine: user data of its own.</summary>
        public static VocaFrm Start()
        {
            return Restart(false, Guid.NewGuid().ToString("N"));
        }

        /// <summary>Starts the program again, on the same data unless a machine is named; a window
        /// still open is closed first, so that its timers never see another machine's data.</summary>
        public static VocaFrm Restart(bool toDefaultNotebook = false, string machine = null)
        {
            FieldInfo instance = typeof(VocaFrm).GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static);
            lock (Messages)
                Messages.Clear();
            VocaFrm frm = Do(delegate()
            {
                VocaFrm old = (VocaFrm)instance.GetValue(null);
                if (old != null)
                    old.Dispose();
                instance.SetValue(null, null);
                if (machine != null)
                    UseMachine(machine);
                VocaFrm f = VocaFrm.GetInstance(true, toDefaultNotebook);
                f.Show();
                return f;
            });
            WaitFor(() => Page().Length > 0);
            return frm;
        }

        /// <summary>Queues answers for the next dialogs, in the order in which they open.</summary>
        public static void Answer(params Action<Form>[] answers)
        {
            foreach (Action<Form> a in answers)
                When(f => true, a);
        }

        /// <summary>Queues an answer that waits until the dialog is ready for it.</summary>
        public static void When(Func<Form, bool> ready, Action<Form> answer)
        {
            lock (_answers)
                _answers.Enqueue(f => ready(f) && Done(answer, f));
        }

        private static bool Done(Action<Form> answer, Form f)
        {
            answer(f);
            return true;
        }

        public static Action<Form> Click(string button)
        {
            return f => ((IButtonControl)Find(f, button)).PerformClick();
        }

        public static readonly Action<Form> Ok = Click("btnOk");
        public static readonly Action<Form> Yes = Click("btnYes");
        public static readonly Action<Form> No = Click("btnNo");
        public static readonly Action<Form> Cancel = Click("btnCancel");

        /// <summary>Fills the named boxes (name, text, name, text...) and clicks OK.</summary>
        public static Action<Form> Fill(params string[] boxesAndTexts)
        {
            return delegate(Form f)
            {
                for (int i = 0; i < boxesAndTexts.Length; i += 2)
                    Find(f, boxesAndTexts[i]).Text = boxesAndTexts[i + 1];
                Ok(f);
            };
        }

        /// <summary>Types the path into the main window's named file dialog and clicks Open/Save.</summary>
        public static Action<Form> ChooseFile(string dialogField, string path)
        {
            return delegate(Form f)
            {
                FileDialog dialog = Field<FileDialog>(VocaFrm.GetInstance(), dialogField);
                Field<ComboBox>(dialog, "fileNameComboBox").Text = path;
                Field<Button>(dialog, "openSaveButton").PerformClick();
            };
        }

        public static Control Find(Control parent, string name)
        {
            Control[] found = parent.Controls.Find(name, true);
            Assert.True(found.Length > 0, "no control " + name + " in " + parent.GetType().Name);
            return found[0];
        }

        private static void AnswerDialogs(object sender, EventArgs e)
        {
            // A file dialog shows the same form each time.
            _answered.RemoveWhere(f => !f.Visible);
            foreach (Form f in ToList(Application.OpenForms))
            {
                if (!f.Modal || !f.Visible || _answered.Contains(f))
                    continue;
                Control[] msg = f.Controls.Find("lblMsg", true);
                if (msg.Length == 0)
                    msg = f.Controls.Find("lblTip", true);
                string text = msg.Length > 0 ? msg[0].Text : f.Text;
                Func<Form, bool> answer;
                lock (_answers)
                    answer = _answers.Count > 0 ? _answers.Peek() : null;
                try
                {
                    if (answer != null && !answer(f))
                        return;
                }
                catch (Exception ex)
                {
                    lock (Errors)
                        Errors.Add(ex);
                    answer = null;
                }
                lock (_answers)
                    if (answer != null)
                        _answers.Dequeue();
                lock (Messages)
                    Messages.Add(text);
                _answered.Add(f);
                if (answer == null)
                    f.DialogResult = DialogResult.Cancel;
                return;
            }
        }

        private static List<Form> ToList(FormCollection forms)
        {
            List<Form> list = new List<Form>();
            foreach (Form f in forms)
                list.Add(f);
            return list;
        }

        /// <summary>Waits, with the UI thread running, until the condition holds on it.</summary>
        public static void WaitFor(Func<bool> condition, int seconds = 15)
        {
            DateTime end = DateTime.Now.AddSeconds(seconds);
            while (!Do(condition))
            {
                Assert.True(DateTime.Now < end, "timed out waiting");
                Thread.Sleep(100);
            }
        }

        /// <summary>Runs a job on the UI thread and returns the messages its dialogs showed.</summary>
        public static List<string> Run(Action job)
        {
            lock (Messages)
                Messages.Clear();
            Do(job);
            lock (_answers)
                Assert.True(_answers.Count == 0, "a queued dialog answer was not used");
            lock (Messages)
                return new List<string>(Messages);
        }

        public static T Field<T>(object target, string name)
        {
            Type type = target.GetType();
            while (type.GetField(name, BindingFlags.NonPublic | BindingFlags.Instance) == null)
                type = type.BaseType;
            return (T)type.GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(target);
        }

        /// <summary>What the main window has written into the page's divMain.</summary>
        public static string Page()
        {
            return Do(delegate()
            {
                WebBrowser wb = Field<WebBrowser>(VocaFrm.GetInstance(), "wbMain");
                if (wb.Document == null)
                    return "";
                HtmlElement div = wb.Document.GetElementById("divMain");
                return div == null || div.InnerHtml == null ? "" : div.InnerHtml;
            });
        }

        /// <summary>The scripts that the browser engine stand-in was asked to run.</summary>
        private class ScriptListener : TraceListener
        {
            public override void Write(string message)
            {
            }

            public override void WriteLine(string message)
            {
                lock (Scripts)
                    Scripts.Add(message);
            }
        }
    }

    /// <summary>Fails every test during which anything escaped the program's UI loop.</summary>
    [AttributeUsage(AttributeTargets.Assembly)]
    class NothingEscapesTheUiLoopAttribute : BeforeAfterTestAttribute
    {
        public override void Before(MethodInfo methodUnderTest)
        {
            lock (Ui.Errors)
                Ui.Errors.Clear();
        }

        public override void After(MethodInfo methodUnderTest)
        {
            lock (Ui.Errors)
                Assert.True(Ui.Errors.Count == 0, "escaped the UI loop: " + string.Join(" | ", Ui.Errors.ConvertAll(e => e.ToString()).ToArray()));
        }
    }

    static class Data
    {
        public static string ConnStr
        {
            get { return string.Format("Data Source={0};encryption mode=platform default;Password=YOUR_DB_PASSWORD;", SettingHelper.ReciteDataFile); }
        }

        /// <summary>Runs the SQL on the user's data file with the values as @p0, @p1...</summary>
        public static object Scalar(string sql, params object[] values)
        {
            using (SqlCeConnection conn = new SqlCeConnection(ConnStr))
            {
                conn.Open();
                SqlCeCommand command = new SqlCeCommand { Connection = conn, CommandText = sql };
                for (int i = 0; i < values.Length; i++)
                    command.Parameters.Add("@p" + i, values[i]);
                return command.ExecuteScalar();
            }
        }
    }
}
