/*
 * Brings a running process's main window to the front: shows it in its normal state, then makes it
 * the foreground window.
 */
using System;
using System.Runtime.InteropServices;

namespace Project.Shell.Utilities
{
    class Win32API
    {
        [DllImport("User32.dll", EntryPoint = "ShowWindowAsync")]
        private static extern bool ShowWindowAsync(IntPtr hWnd, int cmdShow);

        [DllImport("user32.dll", EntryPoint = "SetForegroundWindow")]
        public static extern bool SetForegroundWindow(IntPtr hWnd);

        /// <summary>
        /// Value 1 asks ShowWindowAsync for the normal, restored window state.
        /// </summary>
        private const int SW_SHOWNOMAL = 1;

        internal static void HandleRunningInstanceForeground(System.Diagnostics.Process instance)
        {
            ShowWindowAsync(instance.MainWindowHandle, SW_SHOWNOMAL);
            SetForegroundWindow(instance.MainWindowHandle);
        }
    }
}
