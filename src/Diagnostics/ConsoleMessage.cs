/*
 * Writes console messages through three shared channels, Error, Message and Warning, each with its
 * own counter, log method and set of writers. Every write funnels into Display. BeforeDisplay
 * handlers may change or cancel the message, then the log method is called. Under one static lock
 * the counter is raised and the text is written in color to each writer, and AfterDisplay fires
 * last. The static Has* properties report whether any counted line has been written on a channel.
 */
namespace Belmeto.Diagnostics {
  using System;
  using System.IO;

  using log4net;

  public delegate void ConsoleMessageEventHandler(ConsoleMessage sender,
                                                  ConsoleMessageEventArgs e);

  public partial class ConsoleMessage : IConsoleMessage, ILimitedConsoleMessage {
    public static ConsoleMessage Error;
    public static ConsoleMessage Message;
    public static ConsoleMessage Warning;

    private static readonly Data.SimpleValue<int> ErrorCount = new();

    /// <summary>
    /// One lock covers all channels, so lines from different channels never interleave.
    /// </summary>
    private static readonly object Lock = new();

    private static readonly ILog Log = LogManager.GetLogger("ConsoleMessage");

    private static readonly Data.SimpleValue<int> MessageCount = new();

    /// <summary>
    /// Captured once when the type initializes; a later Console.SetOut or SetError does not change
    /// these fields.
    /// </summary>
    private static readonly TextWriter StdError = Console.Error;

    private static readonly TextWriter StdOut = Console.Out;

    private static readonly Data.SimpleValue<int> WarningCount = new();

    private readonly Data.SimpleValue<int> _counter;
    private readonly Action<object> _logMethod;
    private readonly Data.ReadonlySimpleValue<int> _readonlyCounter;
    private readonly TextWriter[] _writers;

    /// <summary>
    /// The channels are built on first use of the type, unless Message was already assigned.
    /// </summary>
    static ConsoleMessage() {
      if (ConsoleMessage.Message == null) {
        ConsoleMessage.Reinitialize();
      }
    }

    private ConsoleMessage(ConsoleColor defaultForegroundColor,
                           Data.SimpleValue<int> counter,
                           Action<object> logMethod,
                           params TextWriter[] writers) {
      if (counter == null) {
        throw new ArgumentNullException(nameof(counter));
      }

      if (logMethod == null) {
        throw new ArgumentNullException(nameof(logMethod));
      }

      if (writers == null) {
        throw new ArgumentNullException(nameof(writers));
      }

      this._counter = counter;
      // Count reads through this read-only view of the counter.
      this._readonlyCounter = this._counter.AsReadOnly();
      this._logMethod = logMethod;
      this._writers = writers;

      this.DefaultForegroundColor = defaultForegroundColor;
    }

    public event ConsoleMessageEventHandler AfterDisplay;

    public event ConsoleMessageEventHandler BeforeDisplay;

    public static bool HasError => ConsoleMessage.ErrorCount.Value > 0;

    public static bool HasErrorOrWarning =>
      ConsoleMessage.ErrorCount.Value > 0
      || ConsoleMessage.WarningCount.Value > 0;

    public static bool HasMessage => ConsoleMessage.MessageCount.Value > 0;

    public static bool HasWarning => ConsoleMessage.WarningCount.Value > 0;

    public int Count => this._readonlyCounter.Value;

    public ConsoleColor DefaultForegroundColor { get; set; }

    public void WriteLine(string message) {
      // The overloads that leave out these arguments count the line and pass no log.
      this.WriteLine(true, null, this.DefaultForegroundColor, message);
    }

    public void WriteLine(ConsoleColor foregroundColor, string message) {
      this.WriteLine(true, null, foregroundColor, message);
    }

    public void WriteLine(ILog log, string message) {
      this.WriteLine(true, log, this.DefaultForegroundColor, message);
    }

    public void WriteLine(ILog log,
                          ConsoleColor foregroundColor,
                          string message) {
      this.WriteLine(true, log, foregroundColor, message);
    }

    public void WriteLine(bool incrementCounter, string message) {
      this.WriteLine(incrementCounter,
                     null,
                     this.DefaultForegroundColor,
                     message);
    }

    public void WriteLine(bool incrementCounter,
                          ConsoleColor foregroundColor,
                          string message) {
      this.WriteLine(incrementCounter, null, foregroundColor, message);
    }

    public void WriteLine(bool incrementCounter, ILog log, string message) {
      this.WriteLine(incrementCounter,
                     log,
                     this.DefaultForegroundColor,
                     message);
    }

    public void WriteLine(bool incrementCounter,
                          ILog log,
                          ConsoleColor foregroundColor,
                          string message) {
      this.Display(incrementCounter, log, foregroundColor, message);
    }

    protected virtual void OnAfterDisplay(ConsoleMessageEventArgs e) {
      this.AfterDisplay?.Invoke(this, e);
    }

    protected virtual void OnBeforeDisplay(ConsoleMessageEventArgs e) {
      this.BeforeDisplay?.Invoke(this, e);
    }

    private void Display(bool incrementCounter,
                         ILog log,
                         ConsoleColor foregroundColor,
                         string message) {
      var args = new ConsoleMessageEventArgs(log, foregroundColor, message);

      this.OnBeforeDisplay(args);

      if (args.Cancel) {
        return;
      }

      // The log method is chosen from the log argument and given the original message, so a
      // handler that changes args.Log or args.Message affects only the console output.
      // GetLogMethod may yield null, in which case nothing is logged.
      this.GetLogMethod(log)?.Invoke(message);

      lock (Lock) {
        // A handler may set a background; otherwise the console's current background is used.
        args.BackgroundColor ??= Console.BackgroundColor;

        if (incrementCounter) {
          // The counter rises only when BeforeDisplay did not cancel, so cancelled messages never
          // set a Has* flag.
          this._counter.Value++;
        }

        foreach (var writer in this._writers) {
          // The colors are applied to the Console, not the writer. The newline is written after
          // the scope ends, so the line break uses the restored colors.
          using (new ColoredConsole(args.ForegroundColor, args.BackgroundColor.Value))
            this.Display(writer, args.Message);

          this.Display(writer);
        }
      }

      // Raised after the lock has been released.
      this.OnAfterDisplay(args);
    }

    private void Display(TextWriter writer, string message) {
      writer.Write(message);
    }

    private void Display(TextWriter writer) {
      writer.WriteLine();
    }
  }
}
