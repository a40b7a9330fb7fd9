namespace Belmeto.Diagnostics {
  using System;
  using System.Runtime.InteropServices;

  /// <summary>
  /// Gets a console for the process; _hasConsole records whether FreeConsole should run on release.
  /// </summary>
  public class ProcessConsole {
    private const uint ATTACH_PARENT_PROCESS = uint.MaxValue;

    private const int ERROR_ACCESS_DENIED = 5;

    private static bool _hasConsole;

    public static bool CreateConsole(bool tryAttachToParent) {
      if (tryAttachToParent) {
        // Try to attach the console to the parent process
        if (ProcessConsole.AttachConsole(ProcessConsole.ATTACH_PARENT_PROCESS)) {
          // Attached to console of parent process
          return ProcessConsole._hasConsole = true;
        }

        // Try to return because process has a console
        if (Marshal.GetLastWin32Error() == ProcessConsole.ERROR_ACCESS_DENIED) {
          // Process has a console attached
          return ProcessConsole._hasConsole = true;
        }
      }

      // Try to allocate a new one
      if (ProcessConsole.AllocConsole()) {
        // Allocated new console
        return ProcessConsole._hasConsole = true;
      }

      // Does not has a console
      return ProcessConsole._hasConsole = false;
    }

    public static void ReleaseConsole() {
      // _hasConsole is static and shared; the last CreateConsole result decides whether this frees
      // the console.
      if (ProcessConsole._hasConsole) {
        ProcessConsole.FreeConsole();
      }
    }

    public static void SetupBackgroundConsole() {
      ProcessConsole.SetupBackgroundWindow(Kernel32.GetConsoleWindow());
    }

    [DllImport("kernel32.dll", SetLastError = true)]
    private static extern bool AllocConsole();

    [DllImport("kernel32.dll", SetLastError = true)]
    private static extern bool AttachConsole(uint dwProcessId);

    [DllImport("kernel32.dll", SetLastError = true)]
    private static extern bool FreeConsole();

    /// <summary>
    /// The window is hidden while its styles change and shown again in finally even if a call
    /// throws, so it is never left hidden.
    /// </summary>
    public static void SetupBackgroundWindow(IntPtr consoleWindow) {
      // Hide the window
      User32.ShowWindow(consoleWindow, 0 /*SW_HIDE*/);

      try {
        var flags = User32.GetWindowLong(consoleWindow, -16 /*GWL_STYLE*/);

        flags &= ~0x21000000u;
        flags &= ~0x00030000u;
        flags &= ~0x00080000u;

        User32.SetWindowLong(consoleWindow, -16 /*GWL_STYLE*/, flags);

        // Turn off the icon
        flags = User32.GetWindowLong(consoleWindow, -20 /*GWL_EXSTYLE*/);
        flags &= ~0x00040000u /*WS_EX_APPWINDOW*/;
        // A tool window has no taskbar button.
        flags |= 0x00000080u /*WS_EX_TOOLWINDOW*/;

        User32.SetWindowLong(consoleWindow, -20 /*GWL_EXSTYLE*/, flags);
      } finally {
        // Show console
        User32.ShowWindow(consoleWindow, 4 /*SW_SHOWNOACTIVATE*/);
      }
    }
  }
}
