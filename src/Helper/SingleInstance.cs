using System;
using System.Threading;

namespace GarsaTec.Helper
{
    /// <summary>
    /// Keeps one instance of the application running. A second start asks the first one, through
    /// the registered WM_SHOWFIRSTINSTANCE message, to come to the front.
    /// </summary>
    public static class SingleInstance
    {
        private const string AppGuid = "{5A1F3C52-7E0B-4D8A-9C41-6B2E8F0D3A97}";
        private static Mutex _mutex;

        public static readonly int WM_SHOWFIRSTINSTANCE = WinApi.RegisterWindowMessage(string.Format("WM_SHOWFIRSTINSTANCE|{0}", AppGuid));

        /// <summary>
        /// Returns true when no other instance runs
        /// </summary>
        public static bool Start()
        {
            bool onlyInstance;
            _mutex = new Mutex(true, string.Format("Local\\{0}", AppGuid), out onlyInstance);
            return onlyInstance;
        }

        /// <summary>
        /// Asks the running instance to show itself
        /// </summary>
        public static void ShowFirstInstance()
        {
            WinApi.PostMessage((IntPtr)WinApi.HWND_BROADCAST, WM_SHOWFIRSTINSTANCE, IntPtr.Zero, IntPtr.Zero);
        }

        /// <summary>
        /// Releases the instance held by Start
        /// </summary>
        public static void Stop()
        {
            _mutex.ReleaseMutex();
        }
    }
}
