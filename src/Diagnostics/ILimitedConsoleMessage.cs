namespace Belmeto.Diagnostics {
  using System;

  /// <summary>
  /// The plain part of a message channel: write a line and read the count.
  /// </summary>
  public interface ILimitedConsoleMessage {
    int Count { get; }

    void WriteLine(string message);

    void WriteLine(ConsoleColor foregroundColor, string message);
  }
}
