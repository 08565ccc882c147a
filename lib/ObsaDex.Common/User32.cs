using System;
using System.Runtime.InteropServices;

namespace ObsaDex.Win32
{
    [StructLayout(LayoutKind.Sequential)]
    public struct RECT
    {
        public int Left;
        public int Top;
        public int Right;
        public int Bottom;

        public int Width => Right - Left;
        public int Height => Bottom - Top;
    }

    /// <summary>
    /// user32 window functions. Off Windows there are no native windows, so they answer as
    /// for a window that does not exist.
    /// </summary>
    public static class User32
    {
        private static bool OnWindows => Environment.OSVersion.Platform == PlatformID.Win32NT;

        public static bool IsWindow(IntPtr hWnd) => OnWindows && NativeIsWindow(hWnd);

        public static bool GetWindowRect(IntPtr hWnd, out RECT rect)
        {
            rect = default(RECT);
            return OnWindows && NativeGetWindowRect(hWnd, out rect);
        }

        [DllImport("user32.dll", EntryPoint = "IsWindow")]
        private static extern bool NativeIsWindow(IntPtr hWnd);

        [DllImport("user32.dll", EntryPoint = "GetWindowRect")]
        private static extern bool NativeGetWindowRect(IntPtr hWnd, out RECT rect);
    }
}
