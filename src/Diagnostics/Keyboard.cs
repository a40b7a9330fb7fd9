namespace Belmeto.Diagnostics {
  using System;
  using System.Threading;

  /// <summary>
  /// Watches the console keyboard without blocking the caller: with StopOnAvailable set,
  /// StopEvent is set once a key is waiting, and the watch ends there.
  /// </summary>
  public class Keyboard {
    private readonly ManualResetEvent _stopEvent = new(false);

    private bool _watching;

    public bool StopOnAvailable { get; set; }

    /// <summary>
    /// Reading it starts the watch.
    /// </summary>
    public WaitHandle StopEvent {
      get {
        if (this.StopOnAvailable && !this._watching) {
          this._watching = true;
          new Thread(this.Watch) { IsBackground = true }.Start();
        }

        return this._stopEvent;
      }
    }

    private void Watch() {
      while (!Console.KeyAvailable) {
        Thread.Sleep(20);
      }

      this._stopEvent.Set();
    }
  }
}
