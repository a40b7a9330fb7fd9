/*
 * Captures everything written to Console.Out and Console.Error in memory, from construction until
 * Release, so the output can be read back, cleared, or replayed onto a real console.
 * CreateConsoleWindow opens that console, restores the original writers, rebinds the standard
 * streams and writes the captured text there.
 */
namespace Belmeto.Diagnostics {
  using System;
  using System.IO;

  public class VirtualConsole : IDisposable {
    #region Attributes

    private bool _disposed;

    private MemoryStream _ms;

    private TextWriter _originalErr;

    private TextWriter _originalOut;

    private StreamWriter _out;

    #endregion

    public VirtualConsole() {
      this._ms = new MemoryStream();
      this._out = new StreamWriter(this._ms);

      this.Enter();
    }

    public StreamWriter Out => this._out;

    public void Clear() {
      this._out.Flush();

      // The writer is flushed first, so buffered text is not written back after the truncation.
      this._ms.SetLength(0);
    }

    public ConsoleWindow CreateConsoleWindow(bool tryToAttachParent) {
      var consoleWindow = new ConsoleWindow(tryToAttachParent);

      // Release console from memorystream
      this.Release();

      ConsoleWindow.SetStdOut();
      ConsoleWindow.SetStdErr();
      ConsoleWindow.SetStdIn();

      // Write buffered data to real console
      Console.WriteLine(this.ReadAllText());

      return consoleWindow;
    }

    #region IDisposable

    public void Dispose() {
      this.Dispose(true);
      GC.SuppressFinalize(this);
    }

    #endregion

    public void Enter() {
      if (this._originalOut != null) {
        // Only one capture can be active at a time; Release resets the saved writers, so Enter may
        // be called again.
        throw new Exception("Multiple enter on VirtualConsole!");
      }

      this._originalOut = Console.Out;
      this._originalErr = Console.Error;

      Console.SetOut(this.Out);
      Console.SetError(this.Out);
    }

    public string ReadAllText() {
      this._out.Flush();
      this._ms.Flush();
      this._ms.Position = 0;
      // The reader is left undisposed, because disposing it would close the memory stream. After
      // ReadToEnd the position is at the end, so further writes append.
      var sr = new StreamReader(this._ms);

      return sr.ReadToEnd();
    }

    public void Release() {
      if (this._originalOut != null && this._originalErr != null) {
        Console.Out.Flush();
        Console.Error.Flush();
        Console.SetOut(this._originalOut);
        Console.SetError(this._originalErr);

        this._originalOut = null;

        this._originalErr = null;
      }
    }

    #region IDisposable

    protected virtual void Dispose(bool disposing) {
      if (!this._disposed) {
        if (disposing) {
          this.Release();
          Utilities.SafeDispose(ref this._out);
          Utilities.SafeDispose(ref this._ms);
        }

        this._disposed = true;
      }
    }

    #endregion
  }
}
