/*
 * Declares two user32.dll imports, SetForegroundWindow and mouse_event, as public static methods;
 * the class holds no state.
 */
using System;
using System.Runtime.InteropServices;

namespace ViceController
{
    public class Win32DLL
    {
        [DllImport("user32.dll", EntryPoint = "SetForegroundWindow")]
        public static extern bool SetForegroundWindow(IntPtr hWnd);

	[DllImport("user32.dll", SetLastError = true, CharSet = CharSet.Auto)]
	public static extern void mouse_event(int dwFlags, int dx, int dy,
	int cButtons, int dwExtraInfo);

    }
}
