/*
 * Gives read-only access to a SimpleValue, reading its current value each time.
 */
namespace Belmeto.Data {
  public class ReadonlySimpleValue<T> {
    private readonly SimpleValue<T> _value;

    public ReadonlySimpleValue(SimpleValue<T> value) {
      this._value = value;
    }

    public T Value => this._value.Value;
  }
}
