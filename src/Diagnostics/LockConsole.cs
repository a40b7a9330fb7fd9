/*
 * Obsolete lock object; the true flag makes any use a compile error.
 */
namespace Belmeto.Diagnostics {
  using System;

  [Obsolete("Use CommonLockers.Console", true)]
  public class LockConsole {
    public static readonly object Locker = new();
  }
}
