namespace Belmeto {
  /// <summary>
  /// Locks shared by the whole process.
  /// </summary>
  public static class CommonLockers {
    /// <summary>
    /// Taken by every console write, so lines from several threads do not mix.
    /// </summary>
    public static readonly object Console = new();
  }
}
