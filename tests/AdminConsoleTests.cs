/*
 * Checks AdminConsoleBase through two private subclasses and the command attribute. StartupConsole
 * queues startup commands in several forms: a name, a lambda, a method group, an unknown name and
 * quit. One Run should then show the logo and help, run the commands in order, log the unknown one
 * and terminate. RulesConsole holds attribute patterns that discovery must keep or drop, and name
 * clashes it must warn about. The other tests cover shortcut matching and help wrapping, and
 * TestLog captures the log lines.
 */
namespace Belmeto.Tests {
  using System;
  using System.Collections.Generic;
  using System.IO;
  using System.Linq;

  using Belmeto.Diagnostics;

  using Xunit;

  public class AdminConsoleTests {
    [Fact]
    public void RunShowsLogoAndHelpRunsStartupCommandsInOrderAndTerminates() {
      var log = TestLog.Capture();
      var output = new StringWriter();
      var original = Console.Out;
      // Output goes to a writer and is put back in finally, so a failing assertion does not leave
      // later tests writing into it.
      Console.SetOut(output);
      var ran = new List<string>();

      try {
        using (var console = new StartupConsole(ran)) {
          console.Run();
          Assert.True(console.WasTerminated);
        }
      } finally {
        Console.SetOut(original);
      }

      // "missing" names no command, so it adds nothing here and only yields the error checked
      // below; quit comes last, so Run returns after the rest.
      Assert.Equal(new[] {"first", "delegate", "plain"}, ran);
      var text = output.ToString();
      Assert.Matches(@"Admin Console \d+\.\d+", text);
      // All help rows share one shortcut column and one command column, each padded to the widest
      // entry listed.
      Assert.Contains(" F5      | first | Runs", text);
      Assert.Contains(" Alt+F4  | quit  | Quit", text);
      // Single fails on zero or several error lines, so only the unknown startup name may log an
      // error.
      Assert.Contains("Startup command can not execute: missing", log.Lines().Single(l => l.StartsWith("ERROR")));
    }

    [Fact]
    public void CommandsAreFoundByTheDiscoveryRules() {
      var log = TestLog.Capture();

      using (var console = new RulesConsole()) {
        // Each command becomes "method shortcut name", so one method with two attributes shows up
        // twice.
        var found = console.Commands.Select(c => $"{c.MethodInfo.Name} {c.Options.Shortcut} {c.Options.Command}").ToList();

        Assert.Contains("Twice Shift+F6 one", found);
        Assert.Contains("Twice Ctrl+Alt+F7 two", found);
        // Nothing may start with "Disabled" or "Public", so the Disabled method yields no command
        // even for its enabled F11 attribute.
        Assert.DoesNotContain(found, f => f.StartsWith("Disabled") || f.StartsWith("Public"));
        // Two methods share F8 and two names differ only in case; exactly one of each pair is
        // kept, and the clashes become the warnings checked below.
        Assert.Single(console.Commands, c => new KeyInfo(ConsoleKey.F8).Equals(c.Options.Shortcut));
        Assert.Single(console.Commands, c => "same".Equals(c.Options.Command, StringComparison.OrdinalIgnoreCase));
      }

      var warnings = log.Lines();
      Assert.Contains("WARN Belmeto.Diagnostics.AdminConsoleBase Duplicate shortcut: F8", warnings);
      Assert.Contains(warnings, w => w.StartsWith("WARN Belmeto.Diagnostics.AdminConsoleBase Duplicate Command: "));
    }

    [Fact]
    public void KeyInfoMatchesAPressedKeyByKeyAndModifiersOnly() {
      var altF4 = new AdminCommandAttribute("Quit", ConsoleKey.F4) { Alt = true }.Shortcut;

      Assert.True(altF4.Equals(new ConsoleKeyInfo('\0', ConsoleKey.F4, false, true, false)));
      // The character is ignored, so 'x' still matches, while a missing Alt or an extra Control
      // does not.
      Assert.True(altF4.Equals(new ConsoleKeyInfo('x', ConsoleKey.F4, false, true, false)));
      Assert.False(altF4.Equals(new ConsoleKeyInfo('\0', ConsoleKey.F4, false, false, false)));
      Assert.False(altF4.Equals(new ConsoleKeyInfo('\0', ConsoleKey.F4, false, true, true)));
      Assert.Equal("Alt+F4", altF4.ToString());
    }

    [Fact]
    public void HelpWrapsALongDescriptionUnderItsColumn() {
      // 120 words make a description far longer than any console row, so it has to wrap.
      var words = Enumerable.Range(0, 120).Select(i => $"word{i}").ToArray();
      var attribute = new AdminCommandAttribute(string.Join(" ", words), ConsoleKey.F9, "long");
      var output = new StringWriter();
      var original = Console.Out;
      Console.SetOut(output);

      try {
        attribute.DisplayHelp(6, 5);
      } finally {
        Console.SetOut(original);
      }

      // With widths 6 and 5 this is 18: the leading space, the shortcut column, " | ", the command
      // column and " | ".
      var padding = 1 + 6 + 5 + 3 + 3;
      var lines = output.ToString().Split(new[] {"\r\n", "\n"}, StringSplitOptions.RemoveEmptyEntries);
      Assert.True(lines.Length > 1);
      Assert.StartsWith(" F9     | long  | word0", lines[0]);
      // A console narrower than the columns leaves a word a line.
      Assert.All(lines, l => Assert.True(l.Length <= Math.Max(Console.BufferWidth, padding + "word119".Length), l));
      // Each continuation line is indented by exactly that padding, keeping the text under its
      // column.
      Assert.All(lines.Skip(1), l => Assert.Matches($"^ {{{padding}}}word", l));
      // Cutting the indent from each line and rejoining must give back all 120 words in order, so
      // wrapping neither drops nor splits a word.
      Assert.Equal(words, string.Join(" ", lines.Select(l => l.Substring(padding))).Split(' ', StringSplitOptions.RemoveEmptyEntries));
    }

    private class StartupConsole : AdminConsoleBase {
      private readonly List<string> _ran;

      public StartupConsole(List<string> ran) {
        this._ran = ran;
        // A startup action can be a command name, a lambda or a method group; Plain has no
        // attribute, so it can run only here.
        this.StartupCommands.Add(new AdminCommandAction("first"));
        this.StartupCommands.Add(new AdminCommandAction(() => ran.Add("delegate")));
        this.StartupCommands.Add(new AdminCommandAction(this.Plain));
        this.StartupCommands.Add(new AdminCommandAction("missing"));
        this.StartupCommands.Add(new AdminCommandAction("quit"));
      }

      public bool WasTerminated { get; private set; }

      protected override void Terminated() {
        this.WasTerminated = true;
      }

      [AdminCommand("Runs first", ConsoleKey.F5, "first")]
      private void First() {
        this._ran.Add("first");
      }

      private void Plain() {
        this._ran.Add("plain");
      }
    }

    private class RulesConsole : AdminConsoleBase {
      /// <summary>
      /// Two attributes on one method should give two commands, each with its own shortcut and
      /// name.
      /// </summary>
      [AdminCommand("One", ConsoleKey.F6, "one", Shift = true)]
      [AdminCommand("Two", ConsoleKey.F7, "two", Alt = true, Control = true)]
      private void Twice() {}

      [AdminCommand("Disabled", ConsoleKey.F10, "disabled", Enabled = false)]
      [AdminCommand("Enabled", ConsoleKey.F11, "enabled")]
      private void Disabled() {}

      [AdminCommand("Public", ConsoleKey.F12, "public")]
      public void Public() {}

      [AdminCommand("Eight", ConsoleKey.F8, "eight")]
      private void Eight() {}

      [AdminCommand("Eight again", ConsoleKey.F8, "eightagain")]
      private void EightAgain() {}

      [AdminCommand("Same", "same")]
      private void Same() {}

      [AdminCommand("Same again", "SAME")]
      private void SameAgain() {}
    }
  }
}
