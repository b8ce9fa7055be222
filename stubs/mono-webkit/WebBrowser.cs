// Stand-in for the browser engine that cannot run here. Mono's WebBrowser control
// loads it when MONO_BROWSER_ENGINE=webkit. It renders nothing and runs no script:
// navigating reads the page file that the URL names, and the load events follow
// later on the UI thread. Members the control does not use throw NotSupportedException.
using System;
using System.Reflection;
using System.Windows.Forms;
using Mono.WebBrowser;
using Mono.WebBrowser.DOM;

namespace Mono.WebKit
{
    public sealed class WebBrowser : IWebBrowser, INavigation
    {
        readonly Timer timer = new Timer { Interval = 1 };
        string pendingUrl;
        Document document;
        Control host;

        public WebBrowser()
        {
            timer.Tick += delegate { FinishLoad(); };
        }

        // Raises the load events for the latest URL passed to Go, once.
        void FinishLoad()
        {
            timer.Stop();
            string url = pendingUrl;
            pendingUrl = null;
            if (url == null)
                return;
            LoadStarted?.Invoke(this, new LoadStartedEventArgs(url, ""));
            document = new Document(url);
            LoadCommited?.Invoke(this, new LoadCommitedEventArgs(url));
            LoadFinished?.Invoke(this, new LoadFinishedEventArgs(url));
        }

        // IWebBrowser
        public bool Load(IntPtr handle, int width, int height)
        {
            host = Control.FromHandle(handle);
            return true;
        }
        public bool Initialized => true;
        public IDocument Document => document;
        public INavigation Navigation => this;
        public IWindow Window => throw new NotSupportedException();
        public bool Offline { get => false; set => throw new NotSupportedException(); }
        public void Activate() { }
        public void Deactivate() { }
        public void FocusIn(FocusOption focus) { }
        public void FocusOut() { }
        public void Resize(int width, int height) { }
        public void Shutdown() => timer.Dispose();
        public void ExecuteScript(string script) => throw new NotSupportedException();
        public void Render(byte[] data) => throw new NotSupportedException();
        public void Render(string html) => throw new NotSupportedException();
        public void Render(string html, string uri, string contentType) => throw new NotSupportedException();

        public event LoadStartedEventHandler LoadStarted;
        public event LoadCommitedEventHandler LoadCommited;
        public event LoadFinishedEventHandler LoadFinished;
        // Never raised.
        public event AlertEventHandler Alert { add { } remove { } }
        public event ContextMenuEventHandler ContextMenuShown { add { } remove { } }
        public event CreateNewWindowEventHandler CreateNewWindow { add { } remove { } }
        public event EventHandler Focus { add { } remove { } }
        public event NodeEventHandler KeyDown { add { } remove { } }
        public event NodeEventHandler KeyPress { add { } remove { } }
        public event NodeEventHandler KeyUp { add { } remove { } }
        public event NodeEventHandler MouseClick { add { } remove { } }
        public event NodeEventHandler MouseDoubleClick { add { } remove { } }
        public event NodeEventHandler MouseDown { add { } remove { } }
        public event NodeEventHandler MouseEnter { add { } remove { } }
        public event NodeEventHandler MouseLeave { add { } remove { } }
        public event NodeEventHandler MouseMove { add { } remove { } }
        public event NodeEventHandler MouseUp { add { } remove { } }
        public event NavigationRequestedEventHandler NavigationRequested { add { } remove { } }
        public event ProgressChangedEventHandler ProgressChanged { add { } remove { } }
        public event SecurityChangedEventHandler SecurityChanged { add { } remove { } }
        public event StatusChangedEventHandler StatusChanged { add { } remove { } }

        // INavigation: Go only schedules the load; a newer Go replaces a pending one.
        public void Go(string url)
        {
            pendingUrl = url;
            KeepDocument();
            timer.Stop();
            timer.Start();
        }

        public void Go(string url, LoadFlags flags) => Go(url);
        public void Stop() { pendingUrl = null; timer.Stop(); }
        // Mono's control drops its document as soon as a navigation starts, and asks for a reload
        // whenever it is disabled or enabled, that is around every modal dialog of its form. The
        // control of the program's home platform keeps the current page until the next one has
        // loaded, and never reloads there; the program's timers rely on that. So the control's
        // document is marked ready again until the load events come, and a reload of these static
        // pages, whose DOM this stand-in keeps, loads nothing.
        void KeepDocument()
        {
            if (document != null)
                ReadyField.SetValue(host, true);
        }

        public void Reload() => KeepDocument();
        public void Reload(ReloadOption option) => KeepDocument();

        static readonly FieldInfo ReadyField = typeof(WebBrowserBase).GetField("documentReady", BindingFlags.NonPublic | BindingFlags.Instance);
        public bool Back() => throw new NotSupportedException();
        public bool Forward() => throw new NotSupportedException();
        public void Go(int index) => throw new NotSupportedException();
        public void Go(int index, bool relative) => throw new NotSupportedException();
        public void Home() => throw new NotSupportedException();
        public bool CanGoBack => false;
        public bool CanGoForward => false;
        public int HistoryCount => 0;
    }
}
