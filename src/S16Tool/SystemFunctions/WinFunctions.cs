/*
 * Declares two user32 functions, one to send a window message and one to release mouse capture.
 */
using System.Runtime.InteropServices;

namespace S16Tool.SystemFunctions
{
    class WinFunctions
    {
        [DllImport("user32.dll")]
        public static extern int SendMessage(System.IntPtr hWnd, int Msg, int wParam, int lParam);

        [DllImport("user32.dll")]
        public static extern bool ReleaseCapture();
    }
}
