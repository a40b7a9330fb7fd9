namespace Belmeto {
  using System;
  using System.Runtime.InteropServices;

  public static class User32 {
    /// <summary>
    /// Returns whether the window was visible before.
    /// </summary>
    [DllImport("user32.dll")]
    public static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);

    [DllImport("user32.dll", SetLastError = true)]
    public static extern uint GetWindowLong(IntPtr hWnd, int nIndex);

    /// <summary>
    /// Returns the value the window had before.
    /// </summary>
    [DllImport("user32.dll", SetLastError = true)]
    public static extern uint SetWindowLong(IntPtr hWnd, int nIndex, uint dwNewLong);
  }
}
