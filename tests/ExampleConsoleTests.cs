/*
 * Runs the built example as its own process in a 120 by 60 terminal session, sends keys to it and
 * checks the screen. After dotnet exits, the session prints the exit code and then sleeps, so the
 * last screen can still be read. Every tmux call names this instance's socket, so parallel tests
 * never meet, and Dispose kills that server. WaitFor polls the screen until the text appears or 20
 * seconds pass.
 */
namespace Belmeto.Tests {
  using System;
  using System.Diagnostics;
  using System.IO;
  using System.Threading;

  using Xunit;

  /// <summary>
  /// Runs the example in a real terminal (tmux, on a socket of its own), types with send-keys and
  /// reads the screen with capture-pane.
  /// </summary>
  public class ExampleConsoleTests {
    [Fact]
    public void AShortcutKeyRunsItsCommandAndAnUnboundKeyIsEchoedInMagenta() {
      using (var example = new ExampleInTmux()) {
        example.Send("F2");
        // The console echoes the command name and its key before the command's output.
        Assert.Contains("$ hello  [F2]", example.WaitFor("Hello, operator."));

        example.Send("F5");
        // F5 has no command in the example, so it is echoed in bright magenta; the colour shows
        // only in the escape-coded capture.
        Assert.Contains("\u001b[95m[F5]", example.WaitFor("[F5]", true));
      }
    }

    [Fact]
    public void ATypedCommandRunsUnknownNamesAreReportedAndEscapeDropsTheLine() {
      using (var example = new ExampleInTmux()) {
        // Mixed case still finds hello, and BSpace removes the stray x before Enter.
        example.Send("h", "E", "l", "L", "o", "x", "BSpace", "Enter");
        Assert.Contains("$ hElLo", example.WaitFor("Hello, operator."));

        // Escape drops the typed abc, so only nope is submitted and reported as unknown.
        example.Send("a", "b", "c", "Escape", "n", "o", "p", "e", "Enter");
        var screen = example.WaitFor("Unknown command");
        Assert.Contains("$ nope", screen);
        Assert.DoesNotContain("abc", screen);
      }
    }

    /// <summary>
    /// Typed quit or exit, Alt+F4, Ctrl+F4, Alt+X, Ctrl+D and Ctrl+C are all given in send-keys
    /// notation, and each should end Run.
    /// </summary>
    [Theory]
    [InlineData("q", "u", "i", "t", "Enter")]
    [InlineData("e", "x", "i", "t", "Enter")]
    [InlineData("M-F4")]
    [InlineData("C-F4")]
    [InlineData("M-x")]
    [InlineData("C-d")]
    [InlineData("C-c")]
    public void QuitKeysEndRunWhichCallsTerminated(params string[] keys) {
      using (var example = new ExampleInTmux()) {
        example.Send(keys);
        // "Exited 0" comes from the echo after dotnet, so the process ended with code 0 after
        // printing Bye.
        Assert.Contains("Bye.", example.WaitFor("Exited 0"));
      }
    }

    [Fact]
    public void AFailingCommandIsLoggedAndTheConsoleGoesOn() {
      using (var example = new ExampleInTmux()) {
        example.Send("F3");
        // The exception from Fail is logged under the console base's logger, and F2 afterwards
        // proves the loop still runs.
        Assert.Contains("The fail command failed.", example.WaitFor("ERROR Belmeto.Diagnostics.AdminConsoleBase"));

        example.Send("F2");
        example.WaitFor("Hello, operator.");
      }
    }

    private sealed class ExampleInTmux : IDisposable {
      /// <summary>
      /// The process id plus a new GUID gives a socket name that no other run shares.
      /// </summary>
      private readonly string _socket = $"belmeto-tests-{Environment.ProcessId}-{Guid.NewGuid():N}";

      public ExampleInTmux() {
        var example = Path.Combine(AppContext.BaseDirectory, "Example.dll");
        this.Tmux("new-session", "-d", "-s", "example", "-x", "120", "-y", "60",
                  $"dotnet '{example}'; echo Exited $?; sleep 60");
        // Waits until "[?]" appears, so no key is sent before the example is drawing.
        this.WaitFor("[?]");
      }

      public void Dispose() {
        this.Tmux("kill-server");
      }

      public void Send(params string[] keys) {
        foreach (var key in keys) {
          this.Tmux("send-keys", "-t", "example", key);
          // The pause lets each key be handled before the next one arrives.
          Thread.Sleep(100);
        }
      }

      /// <summary>
      /// Returns the screen once it shows text, with the colours as escapes when asked.
      /// </summary>
      public string WaitFor(string text, bool colours = false) {
        var watch = Stopwatch.StartNew();
        string screen;

        do {
          Thread.Sleep(100);
          // -e keeps the colour escapes, -J joins wrapped lines so text broken at 120 columns is
          // still found, and -S -100 adds 100 lines of history.
          screen = this.Tmux("capture-pane", "-p", colours ? "-e" : "-J", "-S", "-100", "-t", "example");
        } while (!screen.Contains(text) && watch.Elapsed < TimeSpan.FromSeconds(20));

        // After the timeout the assertion fails, and its message holds the whole screen.
        Assert.True(screen.Contains(text), $"'{text}' not shown on:\n{screen}");

        return screen;
      }

      private string Tmux(params string[] arguments) {
        var start = new ProcessStartInfo("tmux") { RedirectStandardOutput = true, RedirectStandardError = true };
        start.ArgumentList.Add("-L");
        start.ArgumentList.Add(this._socket);

        foreach (var argument in arguments) {
          start.ArgumentList.Add(argument);
        }

        using (var tmux = Process.Start(start)) {
          // Output is read to the end before waiting, so a full pipe cannot stall tmux.
          var output = tmux.StandardOutput.ReadToEnd();
          tmux.WaitForExit();

          return output;
        }
      }
    }
  }
}
