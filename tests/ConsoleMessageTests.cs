/*
 * Exercises the ConsoleMessage channels against the two shared writers set up in the static
 * constructor. Each test starts from Reset, which rebuilds the channels with zeroed counters,
 * empties both writers and captures the log, so lines and counts from earlier tests do not leak
 * in. The tests cover writing, counting and logging per channel, logging to a given logger,
 * uncounted lines, the display events, and ColoredConsole's colour handling.
 */
namespace Belmeto.Tests {
  using System;
  using System.IO;
  using System.Runtime.CompilerServices;

  using Belmeto.Diagnostics;

  using log4net;

  using Xunit;

  public class ConsoleMessageTests {
    private static readonly StringWriter Out = new();
    private static readonly StringWriter Error = new();

    /// <summary>
    /// ConsoleMessage takes the console's writers when the type is first used, so they are these
    /// two from then on.
    /// </summary>
    static ConsoleMessageTests() {
      var (originalOut, originalError) = (Console.Out, Console.Error);
      Console.SetOut(Out);
      Console.SetError(Error);
      RuntimeHelpers.RunClassConstructor(typeof(ConsoleMessage).TypeHandle);
      // Once the constructor has run, the real writers are restored, so other test classes still
      // write to the console.
      Console.SetOut(originalOut);
      Console.SetError(originalError);
    }

    [Fact]
    public void EachChannelWritesItsLineCountsItAndLogsIt() {
      var log = Reset();

      // Message writes to Out, while Warning and Error go to Error, matching the StdOut and
      // StdError that Reinitialize passes in.
      ConsoleMessage.Message.WriteLine("a message");
      Assert.Equal("a message" + Environment.NewLine, Out.ToString());
      Assert.Equal(1, ConsoleMessage.Message.Count);
      Assert.True(ConsoleMessage.HasMessage);
      Assert.False(ConsoleMessage.HasErrorOrWarning);

      ConsoleMessage.Warning.WriteLine("a warning");
      Assert.True(ConsoleMessage.HasWarning && ConsoleMessage.HasErrorOrWarning);
      Assert.False(ConsoleMessage.HasError);

      // The colour overload changes only the colour: the line still goes to Error and is counted
      // and logged as before.
      ConsoleMessage.Error.WriteLine(ConsoleColor.Magenta, "an error");
      Assert.True(ConsoleMessage.HasError);
      Assert.Equal($"a warning{Environment.NewLine}an error{Environment.NewLine}", Error.ToString());
      // Each channel logs at its own level, Info, Warn or Error, through the default logger, which
      // appears here as ConsoleMessage.
      Assert.Equal(new[] {"INFO ConsoleMessage a message", "WARN ConsoleMessage a warning", "ERROR ConsoleMessage an error"},
                   log.Lines());

      // Reinitialize zeroes all three counters, so every Has flag reads false again.
      ConsoleMessage.Reinitialize();
      Assert.Equal(0, ConsoleMessage.Error.Count);
      Assert.False(ConsoleMessage.HasErrorOrWarning || ConsoleMessage.HasMessage);
    }

    [Fact]
    public void AGivenLogGetsTheLineAtTheChannelsLevel() {
      var log = Reset();
      // A logger passed in takes the line at the channel's level, because GetLogMethod picks the
      // level by comparing the channel's counter.
      var given = LogManager.GetLogger("given");

      ConsoleMessage.Message.WriteLine(given, "m");
      ConsoleMessage.Warning.WriteLine(given, "w");
      ConsoleMessage.Error.WriteLine(given, "e");

      Assert.Equal(new[] {"INFO given m", "WARN given w", "ERROR given e"}, log.Lines());
    }

    [Fact]
    public void WithoutIncrementCounterTheLineIsWrittenButNotCounted() {
      Reset();

      ConsoleMessage.Warning.WriteLine(false, "uncounted");

      Assert.Equal("uncounted" + Environment.NewLine, Error.ToString());
      Assert.Equal(0, ConsoleMessage.Warning.Count);
      Assert.False(ConsoleMessage.HasWarning);
    }

    [Fact]
    public void BeforeDisplayMayCancelOrChangeAMessageAndAfterDisplayFollowsTheWrite() {
      var log = Reset();
      string writtenBeforeAfterDisplay = null;
      // Cancel is decided on the original text before the handler replaces it, so "cancelled"
      // stops the write and other text is shown upper-cased.
      ConsoleMessage.Message.BeforeDisplay += (sender, e) => {
        e.Cancel = e.Message == "cancelled";
        e.Message = e.Message.ToUpperInvariant();
      };
      // Records what Out held when AfterDisplay fired, which proves it runs after the write.
      ConsoleMessage.Message.AfterDisplay += (sender, e) => writtenBeforeAfterDisplay = Out.ToString();

      ConsoleMessage.Message.WriteLine("cancelled");
      Assert.Equal(string.Empty, Out.ToString());
      // A cancelled message is not written, logged or counted, and AfterDisplay does not fire.
      Assert.Empty(log.Lines());
      Assert.Equal(0, ConsoleMessage.Message.Count);
      Assert.Null(writtenBeforeAfterDisplay);

      ConsoleMessage.Message.WriteLine("changed");
      Assert.Equal("CHANGED" + Environment.NewLine, Out.ToString());
      Assert.Equal(Out.ToString(), writtenBeforeAfterDisplay);
      // The log keeps the original text while the console shows the changed one.
      Assert.Equal(new[] {"INFO ConsoleMessage changed"}, log.Lines());
      Assert.Equal(1, ConsoleMessage.Message.Count);
    }

    [Fact]
    public void ColoredConsoleWritesInAColourAndPutsTheColoursBack() {
      var original = Console.Out;
      // ColourWriter stamps each Write with the foreground colour of that moment, showing which
      // colour the text was written in.
      var output = new ColourWriter();
      Console.SetOut(output);
      // Known starting colours let the test check that they come back after the using block.
      Console.ForegroundColor = ConsoleColor.Gray;
      Console.BackgroundColor = ConsoleColor.Black;

      try {
        using (new ColoredConsole(ConsoleColor.Red, ConsoleColor.Blue)) {
          Assert.Equal(ConsoleColor.Red, Console.ForegroundColor);
          Assert.Equal(ConsoleColor.Blue, Console.BackgroundColor);
        }

        Assert.Equal(ConsoleColor.Gray, Console.ForegroundColor);
        Assert.Equal(ConsoleColor.Black, Console.BackgroundColor);

        ColoredConsole.WriteLine(ConsoleColor.Green, "green");
        // The static WriteLine writes in Green and then sets the colour back to Gray.
        Assert.Equal("[Green]green" + Environment.NewLine, output.ToString());
        Assert.Equal(ConsoleColor.Gray, Console.ForegroundColor);
      } finally {
        Console.SetOut(original);
      }
    }

    private static log4net.Appender.MemoryAppender Reset() {
      ConsoleMessage.Reinitialize();
      // Clearing the builders empties the shared writers without replacing them, since
      // ConsoleMessage keeps these exact instances.
      Out.GetStringBuilder().Clear();
      Error.GetStringBuilder().Clear();

      return TestLog.Capture();
    }

    /// <summary>
    /// Marks each text with the foreground colour the console had when it was written.
    /// </summary>
    private class ColourWriter : StringWriter {
      public override void Write(string value) {
        base.Write($"[{Console.ForegroundColor}]{value}");
      }
    }
  }
}
