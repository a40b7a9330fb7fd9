/*
 * Carries one console message through BeforeDisplay and AfterDisplay. Handlers may edit the text
 * and colors, or set Cancel to suppress output, logging and counting.
 */
namespace Belmeto.Diagnostics {
  using System;

  using log4net;

  public class ConsoleMessageEventArgs : EventArgs {
    public ConsoleMessageEventArgs(ILog log,
                                   ConsoleColor foregroundColor,
                                   string message) {
      this.Log = log;
      this.ForegroundColor = foregroundColor;
      this.Message = message;
    }

    public ConsoleColor? BackgroundColor { get; set; }

    public bool Cancel { get; set; }

    public ConsoleColor ForegroundColor { get; set; }

    public ILog Log { get; set; }

    public string Message { get; set; }
  }
}
