using System;
using System.Runtime.InteropServices;

namespace ChatApp.Utils
{
    /// <summary>
    /// Flashes a window's taskbar button until it gets the focus; where user32 isn't there it does nothing.
    /// </summary>
    public class FlashWindow
    {
        [StructLayout(LayoutKind.Sequential)]
        private struct FLASHWINFO
        {
            public uint cbSize;
            public IntPtr hwnd;
            public uint dwFlags;
            public uint uCount;
            public uint dwTimeout;
        }

        private const uint FLASHW_ALL = 3;
        private const uint FLASHW_TIMERNOFG = 12;

        [DllImport("user32.dll")]
        private static extern bool FlashWindowEx(ref FLASHWINFO pwfi);

        public bool Flash(IntPtr handle)
        {
            FLASHWINFO info = new FLASHWINFO();
            info.cbSize = (uint)Marshal.SizeOf(info);
            info.hwnd = handle;
            info.dwFlags = FLASHW_ALL | FLASHW_TIMERNOFG;
            try
            {
                return FlashWindowEx(ref info);
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
