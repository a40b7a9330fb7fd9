/*
 * Sets the console colors for a using scope and restores the previous ones on Dispose. Static
 * helpers write colored text, or blank the current line, while holding CommonLockers.Console.
 */
namespace Belmeto.Diagnostics {
  using System;

  public class ColoredConsole : IDisposable {
    private readonly ConsoleColor _savedBackgroundColor;
    private readonly ConsoleColor _savedForegroundColor;

    public ColoredConsole(ConsoleColor foregroundColor)
      : this(foregroundColor, Console.BackgroundColor) {}

    public ColoredConsole(ConsoleColor foregroundColor,
                          ConsoleColor backgroundColor) {
      // The colors are saved before changing, so Dispose restores whatever was active when the
      // scope began; nested scopes unwind in reverse order.
      this._savedForegroundColor = Console.ForegroundColor;
      this._savedBackgroundColor = Console.BackgroundColor;

      this.ForegroundColor = foregroundColor;
      this.BackgroundColor = backgroundColor;
    }

    public ConsoleColor BackgroundColor {
      get { return Console.BackgroundColor; }
      set { Console.BackgroundColor = value; }
    }

    public ConsoleColor ForegroundColor {
      get { return Console.ForegroundColor; }
      set { Console.ForegroundColor = value; }
    }

    public static void ClearCurrentConsoleLine() {
      lock (CommonLockers.Console) {
        // Save cursor position
        var top = Console.CursorTop;

        // Writing a full window width of spaces can carry the cursor onto the next row, which is
        // why the row is saved and the cursor returned to column 0 of it.
        Console.SetCursorPosition(0, Console.CursorTop);
        // Write over the line with empty chars
        Console.Write(new string(' ', Console.WindowWidth));

        // Restore cursor position
        Console.SetCursorPosition(0, top);
      }
    }

    public static void Write(ConsoleColor color, string text) {
      lock (CommonLockers.Console) {
        using (new ColoredConsole(color)) {
          Console.Write(text);
        }
      }
    }

    public static void WriteLine(ConsoleColor color, string text) {
      lock (CommonLockers.Console) {
        // The lock spans both the text and the newline, so another writer cannot slip between
        // them.
        ColoredConsole.Write(color, text);
        Console.WriteLine();
      }
    }

    public void Dispose() {
      Console.ForegroundColor = this._savedForegroundColor;
      Console.BackgroundColor = this._savedBackgroundColor;
    }
  }
}
