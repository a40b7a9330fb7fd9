namespace Belmeto {
  using System;

  public static class Utilities {
    /// <summary>
    /// Disposes the field when it is not null and sets it to null.
    /// </summary>
    public static void SafeDispose<T>(ref T field) where T : class, IDisposable {
      field?.Dispose();
      field = null;
    }
  }
}
