namespace Belmeto.Data {
  /// <summary>
  /// A value held by reference, so several owners can share it.
  /// </summary>
  public class SimpleValue<T> {
    public T Value { get; set; }

    /// <summary>
    /// A read-only view of this same value: it sees every later change.
    /// </summary>
    public ReadonlySimpleValue<T> AsReadOnly() {
      return new ReadonlySimpleValue<T>(this);
    }
  }
}
