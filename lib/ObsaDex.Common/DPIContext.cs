using System;
using System.Runtime.InteropServices;

namespace ObsaDex.DPI
{
    /// <summary>
    /// Switches the calling thread's DPI awareness for a while (Windows 10 and later); off
    /// Windows there is nothing to switch.
    /// </summary>
    public class DPIContext
    {
        private static readonly IntPtr GdiScaled = new IntPtr(-5);
        private IntPtr _previous;

        private static bool OnWindows => Environment.OSVersion.Platform == PlatformID.Win32NT;

        public void PushGDIScaledContext()
        {
            if (OnWindows)
            {
                _previous = SetThreadDpiAwarenessContext(GdiScaled);
            }
        }

        public void PopContext()
        {
            if (OnWindows && _previous != IntPtr.Zero)
            {
                SetThreadDpiAwarenessContext(_previous);
                _previous = IntPtr.Zero;
            }
        }

        [DllImport("user32.dll")]
        private static extern IntPtr SetThreadDpiAwarenessContext(IntPtr dpiContext);
    }
}
