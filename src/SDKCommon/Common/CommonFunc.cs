using System;
using System.Runtime.InteropServices;

namespace ValriVik.SDKCommon.Common
{
    public static class CommonFunc
    {
        [DllImport("user32.dll")]
        private static extern IntPtr GetForegroundWindow();

        [DllImport("user32.dll")]
        private static extern uint GetWindowThreadProcessId(IntPtr hWnd, IntPtr lpdwProcessId);

        [DllImport("user32.dll")]
        private static extern IntPtr GetKeyboardLayout(uint idThread);

        /// <summary>
        /// The keyboard layout of the foreground window's thread; its low 16 bits are the language
        /// identifier.
        /// </summary>
        public static long getActiveLang()
        {
            uint threadId = GetWindowThreadProcessId(GetForegroundWindow(), IntPtr.Zero);
            return GetKeyboardLayout(threadId).ToInt64();
        }
    }
}
