/*
 * Declares the user32 and gdi32 entry points that ImageHelper uses to capture window pictures,
 * find child windows by class name and post mouse messages.
 */
using System;
using System.Drawing.Imaging;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace AssistGameHelper
{
    /// <summary>
    /// Win32平台
    /// </summary>
    public static class Win32
    {
        [DllImport("gdi32.dll")]
        internal static extern IntPtr SelectObject(IntPtr hdc, IntPtr hgdiobj);
        [DllImport("gdi32.dll")]
        internal static extern int DeleteDC(IntPtr hdc);
        [DllImport("user32.dll")]
        internal static extern IntPtr GetWindowDC(IntPtr hwnd);
        [DllImport("gdi32.dll")]
        public static extern IntPtr CreateCompatibleDC(IntPtr hdc);
        [DllImport("gdi32.dll")]
        internal static extern IntPtr CreateCompatibleBitmap(IntPtr hdc, int nWidth, int nHeight);
        [DllImport("user32.dll")]
        internal static extern bool PrintWindow(IntPtr hwnd, IntPtr hdcBlt, uint nFlags);
        /// <summary>
        /// A Win32 RECT is received straight into a Rectangle, whose fields fill in the order left,
        /// top, right, bottom, so Width and Height hold right and bottom.
        /// </summary>
        [DllImport("user32.dll")]
        internal static extern bool GetClientRect(IntPtr hWnd, out System.Drawing.Rectangle lpRect);
        [DllImport("gdi32.dll")]
        internal static extern bool DeleteObject(IntPtr hObject);
        [DllImport("user32.dll")]
        internal static extern bool ReleaseDC(IntPtr hwnd, IntPtr dc);
        /// <summary>
        /// SetLastError lets Marshal.GetLastWin32Error report why a lookup returned zero.
        /// </summary>
        [DllImport("user32.dll", SetLastError = true)]
        internal static extern IntPtr FindWindowEx(IntPtr parentHandle, IntPtr childAfter, string className, IntPtr windowTitle);
        /// <summary>
        /// PostMessage queues the message and returns at once, while SendMessage waits for the
        /// window to handle it.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern int PostMessage(IntPtr hwnd, int wMsg, int wParam, int lParam);
        [DllImport("User32.dll")]
        public static extern int SendMessage(IntPtr hwnd, int wMsg, int wParam, int lParam);
    }
}
