namespace Belmeto {
  using System.Reflection;

  /// <summary>
  /// Facts about the program that is running.
  /// </summary>
  public static class EntryAssembly {
    /// <summary>
    /// The entry assembly's version, or an empty text when there is none.
    /// </summary>
    public static string VersionString =>
      Assembly.GetEntryAssembly()?.GetName().Version?.ToString() ?? string.Empty;
  }
}
