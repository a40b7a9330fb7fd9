namespace Belmeto.Diagnostics {
  using System;

  using log4net;

  public partial class ConsoleMessage {
    /// <summary>
    /// Builds the Error, Warning and Message channels anew and sets their counters back to 0.
    /// </summary>
    public static void Reinitialize() {
      lock (ConsoleMessage.Lock) {
        ConsoleMessage.ErrorCount.Value = 0;
        ConsoleMessage.WarningCount.Value = 0;
        ConsoleMessage.MessageCount.Value = 0;

        ConsoleMessage.Error = new ConsoleMessage(ConsoleColor.Red,
                                                  ConsoleMessage.ErrorCount,
                                                  ConsoleMessage.Log.Error,
                                                  ConsoleMessage.StdError);
        ConsoleMessage.Warning = new ConsoleMessage(ConsoleColor.Yellow,
                                                    ConsoleMessage.WarningCount,
                                                    ConsoleMessage.Log.Warn,
                                                    ConsoleMessage.StdError);
        ConsoleMessage.Message = new ConsoleMessage(ConsoleColor.Gray,
                                                    ConsoleMessage.MessageCount,
                                                    ConsoleMessage.Log.Info,
                                                    ConsoleMessage.StdOut);
      }
    }

    /// <summary>
    /// The channel's own log method when log is null, else log's method of the channel's level.
    /// </summary>
    private Action<object> GetLogMethod(ILog log) {
      if (log == null) {
        return this._logMethod;
      }

      if (this._counter == ConsoleMessage.ErrorCount) {
        return log.Error;
      }

      return this._counter == ConsoleMessage.WarningCount ? log.Warn : log.Info;
    }
  }
}
