using System.Runtime.InteropServices;

// ReSharper disable once CheckNamespace
namespace IOTClient.Commen {

    /// <summary>Unmanaged Imports の Class です。</summary>
    internal class UnsafeNativeMethods {
        /// <summary>
        /// The Win32 BOOL result maps to bool. A false result means the window was not brought to
        /// the front; no exception is raised.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "SetForegroundWindow", ExactSpelling = true, CharSet = CharSet.Auto)]
        [return: MarshalAs(UnmanagedType.Bool)]
        // ReSharper disable InconsistentNaming
        public static extern bool SetForegroundWindow(System.IntPtr hWnd);
    } // class UnsafeNativeMethods
} // namespace IOTClient.Commen
