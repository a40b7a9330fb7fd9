// ReSharper disable once CheckNamespace

#pragma warning disable 0612
namespace Belmeto.Diagnostics {
  using System;
  using System.Linq;
  using System.Text;
  using System.Threading;

  using log4net;

  /// <summary>
  /// Formats the console's prompts and echoes. Every multi-part write holds CommonLockers.Console,
  /// so output from other threads cannot land between the time stamp, the marker and the text. The
  /// nested locks taken by ColoredConsole on the same thread do not block, because Monitor locks
  /// are reentrant.
  /// </summary>
  internal class AdminConsoleDisplayHelper {
    public AdminConsoleDisplayHelper(AdminConsoleBase adminConsole) {
      this.AdminConsole = adminConsole;
    }

    public AdminConsoleBase AdminConsole { get; }

    public void ClearLine() {
      lock (CommonLockers.Console) {
        Console.ForegroundColor = ConsoleColor.Gray;
        ColoredConsole.ClearCurrentConsoleLine();
      }
    }

    /// <summary>
    /// The command-mode prompt is the current time in the culture's long time pattern followed by a
    /// cyan $ marker. DisplayShortcutPrompt is the same with a green [?] marker for shortcut mode.
    /// </summary>
    public void DisplayCommandPrompt() {
      lock (CommonLockers.Console) {
        using (new ColoredConsole(ConsoleColor.Gray)) {
          Console.Write(DateTime.Now.ToString("T"));
        }

        using (new ColoredConsole(ConsoleColor.Cyan)) {
          Console.Write(" $ ");
        }
      }
    }

    public void DisplayShortcutPrompt() {
      lock (CommonLockers.Console) {
        using (new ColoredConsole(ConsoleColor.Gray)) {
          Console.Write(DateTime.Now.ToString("T"));
        }

        using (new ColoredConsole(ConsoleColor.Green)) {
          Console.Write(" [?] ");
        }
      }
    }

    public void Write(ConsoleColor foregroundColor, string s) {
      ColoredConsole.Write(foregroundColor, s);
    }

    /// <summary>
    /// Rewrites the current line as prompt plus command text without a newline, so a following
    /// WriteLineKey finishes the same line, for example "10:15:02 $ help  [F1]".
    /// </summary>
    public void WriteCommand(int top, int left, string command) {
      lock (CommonLockers.Console) {
        ColoredConsole.ClearCurrentConsoleLine();
        this.DisplayCommandPrompt();
        this.Write(ConsoleColor.White, command);
      }
    }

    public void WriteLine() {
      Console.WriteLine();
    }

    public void WriteLine(string s) {
      Console.WriteLine(s);
    }

    public void WriteLine(ConsoleColor foregroundColor, string s) {
      ColoredConsole.WriteLine(foregroundColor, s);
    }

    public void WriteLineCommand(int top, int left, string command) {
      this.WriteLineCommand(command, true);
    }

    /// <summary>
    /// With prompt true, the current line is cleared and redrawn with the $ prompt before the text,
    /// which overwrites a [?] prompt the cursor still sits on.
    /// </summary>
    public void WriteLineCommand(string cmd, bool prompt = false) {
      lock (CommonLockers.Console) {
        if (prompt) {
          ColoredConsole.ClearCurrentConsoleLine();
          this.DisplayCommandPrompt();
        }

        this.WriteLine(ConsoleColor.White, cmd);
      }
    }

    public void WriteLineKey(int top,
                             int left,
                             string key,
                             ConsoleColor color = ConsoleColor.Green)
    {
      lock (CommonLockers.Console) {
        ColoredConsole.ClearCurrentConsoleLine();
        this.DisplayShortcutPrompt();
        this.WriteLine(color, key);
      }
    }

    /// <summary>
    /// Writes at the cursor with no clearing and no prompt, so the text is appended to whatever is
    /// already on the line.
    /// </summary>
    public void WriteLineKey(string key,
                             ConsoleColor color = ConsoleColor.Green) {
      this.WriteLine(color, key);
    }
  }

  // ///////////////////////////////////////////////////////////////////

  internal class AdminConsoleInputHelper {
    private static readonly ILog Log = LogManager.GetLogger(typeof (AdminConsoleInputHelper));

    private readonly AdminConsoleDisplayHelper _display;

    /// <summary>
    /// This is the console's Quit event, shared with the Ctrl+C handler below and waited on by both
    /// read loops.
    /// </summary>
    private readonly ManualResetEvent _quit;

    public AdminConsoleInputHelper(AdminConsoleBase adminConsole,
                                   AdminConsoleDisplayHelper display) {
      this._display = display;
      this._quit = adminConsole.Quit;
      this.AdminConsole = adminConsole;

      // Ctrl+C sets Quit and cancels the default handling, which would end the process before
      // Run could call Terminated.
      Console.CancelKeyPress += (sender, args) => {
        args.Cancel = true;
        this._quit.Set();
      };
    }

    public AdminConsoleBase AdminConsole { get; }

    /// <summary>
    /// Edits one line of input. On entry, result supplies the starting text, which is echoed first;
    /// on return it holds the line. Returns true on Enter, and false with an empty result on Escape
    /// or when Quit is set. A lone backspace as starting text counts as empty.
    /// </summary>
    public bool TryReadLine(ref string result) {
      var buffer = new StringBuilder();

      if (result == "\b") {
        result = string.Empty;
      }

      buffer.Append(result);
      Console.Write(buffer);

      while (true) {
        // The cursor position taken before waiting lets the later edits tell whether other output
        // has moved the cursor in the meantime.
        var top = Console.CursorTop;
        var left = Console.CursorLeft;

        var keyboard = new Keyboard { StopOnAvailable = true };

        // Quit is index 0. WaitAny returns the lowest signalled index, so quitting wins over a
        // pending key.
        var signal = WaitHandle.WaitAny(new WaitHandle[] {this._quit, keyboard.StopEvent});

        if (signal == 0) {
          // Clear current command
          this._display.ClearLine();
          result = string.Empty;

          return false;
        }

        if (signal == 1) {
          var cki = Console.ReadKey(true);

          if (cki.Key == ConsoleKey.Escape) {
            result = string.Empty;

            return false;
          }

          // Alt+F4 only sets Quit; the next wait then returns 0, which clears the line and returns
          // false.
          if (cki.Key == ConsoleKey.F4 && cki.Modifiers == ConsoleModifiers.Alt) {
            this._quit.Set();

            continue;
          }

          if (cki.Key == ConsoleKey.Enter) {
            result = buffer.ToString();

            return true;
          }

          if (cki.Key == ConsoleKey.Backspace) {
            if (buffer.Length <= 0) {
              continue;
            }

            buffer.Length--;

            lock (CommonLockers.Console) {
              // A moved cursor means something else wrote to the console, so the whole prompt and
              // buffer are redrawn; otherwise "\b \b" erases the last character in place.
              if (top != Console.CursorTop || left != Console.CursorLeft) {
                /*
                 * If the screen changes, clear the line, redraw the original data prompt.
                 */

                this._display.ClearLine();
                this._display.DisplayCommandPrompt();
                Console.Write(buffer);
              } else {
                Console.Write("\b \b");
              }
            }

            continue;
          }

          if (AdminConsoleInputHelper.IsPrintable(cki)) {
            buffer.Append(cki.KeyChar);

            lock (CommonLockers.Console) {
              // Same check as for backspace: the whole line is redrawn if the cursor moved,
              // otherwise only the new character is echoed.
              if (top != Console.CursorTop || left != Console.CursorLeft) {
                /*
                 * If the screen changes, clear the line, redraw the original data prompt.
                 */

                this._display.ClearLine();
                this._display.DisplayCommandPrompt();
                Console.Write(buffer);
              } else {
                Console.Write(cki.KeyChar);
              }
            }
          }
        }
      }
    }

    /// <summary>
    /// Shortcut mode reads one key at a time and returns only once Quit is set. A bound shortcut
    /// runs its command at once. The menu key opens an empty command line, and a printable key
    /// opens the command line with that character already typed.
    /// </summary>
    internal void ReadShortcut() {
      while (true) {
        lock (CommonLockers.Console) {
          this._display.ClearLine();
          this._display.DisplayShortcutPrompt();
        }

        var top = Console.CursorTop;
        var left = Console.CursorLeft;

        var keyboard = new Keyboard { StopOnAvailable = true };

        var signal = WaitHandle.WaitAny(new WaitHandle[] {this._quit, keyboard.StopEvent});

        if (signal == 0) {
          // Echoes quit on the prompt line, so the exit is visible whichever way Quit was set.
          this._display.WriteLineCommand(top, left, "quit");
          break;
        }

        if (signal == 1) {
          var keyInfo = Console.ReadKey(true);
          var key = new KeyInfo(keyInfo.Key, keyInfo.Modifiers);

          if (keyInfo.Key == ConsoleKey.Applications
              && keyInfo.Modifiers == 0) {
            this.ReadCommand();
          } else if (keyInfo.Key == ConsoleKey.F4
                     && keyInfo.Modifiers == ConsoleModifiers.Alt) {
            // Alt+F4 is handled before the shortcut lookup; the loop then exits on the next wait.
            this._quit.Set();
          } else {
            // Takes the first command whose shortcut equals the pressed key, modifiers included.
            var command =
              this.AdminConsole.Commands.
                   Where(c => c.Options.Shortcut?.Equals(keyInfo) ?? false).
                   FirstOrDefault();

            if (command != null) {
              this._display.WriteCommand(top, left, command.Options.Command);
              this._display.WriteLineKey($"  [{key}]", ConsoleColor.Green);

              this.AdminConsole.ExecCommand(command);

              // A command such as QuitCommand may have set Quit, so the loop stops without drawing
              // another prompt.
              if (this._quit.WaitOne(0)) {
                break;
              }

              continue;
            }

            // Escape and Enter fall through to the next iteration, which clears the line and shows
            // a fresh prompt.
            if (keyInfo.Key == ConsoleKey.Escape) {
              // Do nothing and clear cmd
            } else if (keyInfo.Key == ConsoleKey.Enter) {
              // Do nothing and clear cmd
            } else if (keyInfo.KeyChar != 0) {
              // A key that has a character but is not printable, such as Ctrl+A, is ignored.
              if (!AdminConsoleInputHelper.IsPrintable(keyInfo)) {
                continue;
              }

              this.ReadCommand(keyInfo.KeyChar.ToString());

              if (this._quit.WaitOne(0)) {
                break;
              }
            } else {
              if (keyInfo.Key == ConsoleKey.LeftWindows) {
                continue;
              }

              // A key with no character and no binding, such as an unbound function key, is echoed
              // in magenta so the user sees that it was not handled.
              this._display.WriteLineKey(top,
                                         left,
                                         $"[{key}]",
                                         ConsoleColor.Magenta);
            }
          }
        }
      }
    }

    private static bool IsPrintable(ConsoleKeyInfo key) {
      // isShift holds when the modifiers are none or Shift alone. Shift+A gives 'A' and passes,
      // while Ctrl+A fails; characters below space are control codes and fail too.
      var isShift = (key.Modifiers & ConsoleModifiers.Shift) == key.Modifiers;

      return key.KeyChar != 0 && isShift && key.KeyChar >= ' ';
    }

    private void ReadCommand() {
      this.ReadCommand(string.Empty);
    }

    /// <summary>
    /// Runs one typed command: it shows the [?] prompt, edits the line, then echoes the text with
    /// the $ prompt and looks it up.
    /// </summary>
    private void ReadCommand(string initialData) {
      lock (CommonLockers.Console) {
        this._display.ClearLine();
        this._display.DisplayShortcutPrompt();
      }

      var commandStr = initialData;

      // Escape or Quit abandons the line without running anything.
      if (!this.TryReadLine(ref commandStr)) {
        this._display.ClearLine();

        return;
      }

      if (commandStr == null) {
        return;
      }

      var top = Console.CursorTop;
      var left = Console.CursorLeft;

      this._display.WriteLineCommand(top, left, commandStr);

      // The typed text must equal a command name in full, ignoring case under the current culture,
      // with no trimming. HELP matches help, but help with a trailing space does not.
      var command =
        this.AdminConsole.Commands.
             Where(c => c.Options.Command?.Equals(commandStr,
                                                  StringComparison.
                                                    CurrentCultureIgnoreCase)
                        ?? false).
             FirstOrDefault();

      if (command != null) {
        this.AdminConsole.ExecCommand(command);
      } else {
        this._display.WriteLine(ConsoleColor.Gray, "Unknown command");
      }
    }
  }
}
#pragma warning restore 0612
