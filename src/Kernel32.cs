namespace Belmeto {
  using System;
  using System.Runtime.InteropServices;

  public static class Kernel32 {
    /// <summary>
    /// The window of the process's console, or IntPtr.Zero when it has none.
    /// </summary>
    [DllImport("kernel32.dll")]
    public static extern IntPtr GetConsoleWindow();
  }
}
