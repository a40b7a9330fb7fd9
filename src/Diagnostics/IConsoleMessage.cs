/*
 * Declares the full message channel contract: the plain write-and-count part plus display events,
 * a default colour, and WriteLine overloads that pick a log, a colour and whether to count.
 */
namespace Belmeto.Diagnostics {
  using System;

  using log4net;

  /// <summary>
  /// A message channel: every overload of WriteLine, its count and its events.
  /// </summary>
  public interface IConsoleMessage : ILimitedConsoleMessage {
    event ConsoleMessageEventHandler AfterDisplay;

    event ConsoleMessageEventHandler BeforeDisplay;

    ConsoleColor DefaultForegroundColor { get; set; }

    /// <summary>
    /// GetLogMethod sends the line to a non-null log at this channel's level.
    /// </summary>
    void WriteLine(ILog log, string message);

    void WriteLine(ILog log, ConsoleColor foregroundColor, string message);

    /// <summary>
    /// With false, the line is still written but Count does not grow.
    /// </summary>
    void WriteLine(bool incrementCounter, string message);

    void WriteLine(bool incrementCounter, ConsoleColor foregroundColor, string message);

    void WriteLine(bool incrementCounter, ILog log, string message);

    void WriteLine(bool incrementCounter,
                   ILog log,
                   ConsoleColor foregroundColor,
                   string message);
  }
}
