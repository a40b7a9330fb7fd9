/*
 * Tests VirtualConsole, ConsoleWindow and ProcessConsole through the kernel32 and user32 calls.
 * VirtualConsole should hold console text until released and hand it to a console window made
 * later. ConsoleWindow should free only a console it got itself, and SetupBackgroundConsole should
 * rewrite the window styles and show the window. Tests that need no console first call
 * WithoutConsole. The libc dup and dup2 calls let one test send standard output to a file.
 */
namespace Belmeto.Tests {
  using System;
  using System.IO;
  using System.Runtime.InteropServices;

  using Belmeto.Diagnostics;

  using Xunit;

  /// <summary>
  /// The console calls run on the kernel32/user32 stand-in in stubs/ (libkernel32.dll.so and
  /// libuser32.dll.so in the output folder).
  /// </summary>
  public class ConsoleWindowTests {
    /// <summary>
    /// The indexes passed to GetWindowLong and SetWindowLong for the window's style and extended
    /// style, as in Win32 GWL_STYLE and GWL_EXSTYLE.
    /// </summary>
    private const int GwlStyle = -16;
    private const int GwlExStyle = -20;

    [Fact]
    public void VirtualConsoleKeepsOutputAndErrorUntilReleased() {
      var originalOut = Console.Out;
      var originalError = Console.Error;

      using (var virtualConsole = new VirtualConsole()) {
        Console.Write("out ");
        Console.Error.Write("error");
        // Output and error share one buffer, in write order.
        Assert.Equal("out error", virtualConsole.ReadAllText());

        virtualConsole.Clear();
        Console.Write("again");
        Assert.Equal("again", virtualConsole.ReadAllText());

        // Assert.Throws requires exactly Exception, not a subclass of it.
        Assert.Throws<Exception>(() => virtualConsole.Enter());

        // Release puts back the very writers that were current before the constructor ran.
        virtualConsole.Release();
        Assert.Same(originalOut, Console.Out);
        Assert.Same(originalError, Console.Error);
      }
    }

    [Fact]
    public void CreateConsoleWindowGetsAConsoleAndWritesTheKeptTextToIt() {
      WithoutConsole();
      var file = Path.GetTempFileName();
      var originalOut = Console.Out;
      var originalError = Console.Error;
      var originalIn = Console.In;
      // Descriptor 1 is saved with dup and then pointed at the temp file, so text sent to the real
      // standard output lands in the file; finally restores it.
      var savedStdOut = Dup(1);

      try {
        using (var target = File.OpenHandle(file, FileMode.Create, FileAccess.Write)) {
          // The handle can be closed after dup2, because descriptor 1 holds its own copy.
          Dup2((int) target.DangerousGetHandle(), 1);
        }

        using (var virtualConsole = new VirtualConsole()) {
          Console.WriteLine("kept line");
          Console.Error.WriteLine("kept error");

          // Creating the window writes the kept lines into it, and later writes go straight
          // through.
          using (virtualConsole.CreateConsoleWindow(true)) {
            Assert.NotEqual(IntPtr.Zero, Kernel32.GetConsoleWindow());
            Console.WriteLine("written later");
          }
        }
      } finally {
        Dup2(savedStdOut, 1);
        Console.SetOut(originalOut);
        Console.SetError(originalError);
        Console.SetIn(originalIn);
      }

      // Replace turns CRLF into LF so the check holds for either line ending; the window must be
      // gone once disposed.
      Assert.Equal("kept line\nkept error\n\nwritten later\n", File.ReadAllText(file).Replace("\r\n", "\n"));
      Assert.Equal(IntPtr.Zero, Kernel32.GetConsoleWindow());
      File.Delete(file);
    }

    [Fact]
    public void ConsoleWindowFreesTheConsoleOnlyWhenItGotOne() {
      WithoutConsole();

      // With true, disposing leaves no console; with false, a console made earlier by
      // CreateConsole survives the dispose.
      using (new ConsoleWindow(true)) {
        Assert.NotEqual(IntPtr.Zero, Kernel32.GetConsoleWindow());
      }

      Assert.Equal(IntPtr.Zero, Kernel32.GetConsoleWindow());

      Assert.True(ProcessConsole.CreateConsole(false));
      using (new ConsoleWindow(false)) {}

      Assert.NotEqual(IntPtr.Zero, Kernel32.GetConsoleWindow());
    }

    [Fact]
    public void SetupBackgroundConsoleClearsTheMaskedStylesMakesAToolWindowAndShowsIt() {
      ProcessConsole.CreateConsole(true);
      var window = Kernel32.GetConsoleWindow();
      // All style bits set, the extended style limited to the app-window bit, and the window
      // hidden, so every change SetupBackgroundConsole makes can be seen.
      User32.SetWindowLong(window, GwlStyle, uint.MaxValue);
      User32.SetWindowLong(window, GwlExStyle, 0x00040000u /*WS_EX_APPWINDOW*/);
      User32.ShowWindow(window, 0 /*SW_HIDE*/);

      ProcessConsole.SetupBackgroundConsole();

      // Only the masked bits are cleared from the all-ones style; ShowWindow returning true below
      // means the window was already visible.
      Assert.Equal(~(0x21000000u | 0x00030000u | 0x00080000u), User32.GetWindowLong(window, GwlStyle));
      Assert.Equal(0x00000080u /*WS_EX_TOOLWINDOW*/, User32.GetWindowLong(window, GwlExStyle));
      Assert.True(User32.ShowWindow(window, 4), "the window was left hidden");
    }

    /// <summary>
    /// Leaves the process with no console, whatever earlier tests did.
    /// </summary>
    private static void WithoutConsole() {
      // Disposing a ConsoleWindow built with true leaves no console, whichever code created it.
      using (new ConsoleWindow(true)) {}

      Assert.Equal(IntPtr.Zero, Kernel32.GetConsoleWindow());
    }

    [DllImport("libc", EntryPoint = "dup")]
    private static extern int Dup(int descriptor);

    [DllImport("libc", EntryPoint = "dup2")]
    private static extern int Dup2(int descriptor, int newDescriptor);
  }
}
