/*
 * Declares two user32 functions for P/Invoke: FindWindow finds a top-level window by class name or
 * title, and PostMessage queues a message to a window without waiting for it to be handled.
 */
using System;
using System.Runtime.InteropServices;

namespace Velnetix.Ehc.Core
{
    public static class Win32
    {
        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        public static extern IntPtr FindWindow(string lpClassName, string lpWindowName);

        [DllImport("user32.dll")]
        public static extern bool PostMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);
    }
}
