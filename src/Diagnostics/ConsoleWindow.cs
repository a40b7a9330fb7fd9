/*
 * Gives the process a console for the lifetime of the object, either by attaching to the parent's
 * console or by allocating one, and frees it on Dispose only if creation succeeded. The static
 * helpers rebind Console's standard streams to the OS handles, with autoflush on output and error.
 */
namespace Belmeto.Diagnostics {
  using System;
  using System.IO;

  public class ConsoleWindow : IDisposable {
    private readonly bool _success;
    private bool _disposed;

    public ConsoleWindow(bool tryAttachToParent) {
      this._success = ProcessConsole.CreateConsole(tryAttachToParent);
    }

    public static void SetStdErr() {
      Console.SetError(new StreamWriter(Console.OpenStandardError()) { AutoFlush = true });
    }

    public static void SetStdIn() {
      Console.SetIn(new StreamReader(Console.OpenStandardInput()));
    }

    public static void SetStdOut() {
      Console.SetOut(new StreamWriter(Console.OpenStandardOutput()) { AutoFlush = true });
    }

    #region disposable
    public void Dispose() {
      this.Dispose(true);
      GC.SuppressFinalize(this);
    }

    protected virtual void Dispose(bool disposing) {
      if (!this._disposed) {
        if (disposing) {
          if (this._success) {
            ProcessConsole.ReleaseConsole();
          }
        }

        this._disposed = true;
      }
    }
    #endregion
  }
}
