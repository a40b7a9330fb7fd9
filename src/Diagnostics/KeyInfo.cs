namespace Belmeto.Diagnostics {
  using System;

  /// <summary>
  /// A key with its modifiers. It equals another KeyInfo or a ConsoleKeyInfo with the same key and
  /// modifiers; the character is ignored.
  /// </summary>
  public class KeyInfo {
    public KeyInfo(ConsoleKey key) : this(key, false, false, false) {}

    public KeyInfo(ConsoleKey key, bool shift, bool alt, bool control) {
      this.Key = key;
      this.Shift = shift;
      this.Alt = alt;
      this.Control = control;
    }

    public KeyInfo(ConsoleKey key, ConsoleModifiers modifiers)
      : this(key,
             modifiers.HasFlag(ConsoleModifiers.Shift),
             modifiers.HasFlag(ConsoleModifiers.Alt),
             modifiers.HasFlag(ConsoleModifiers.Control)) {}

    public bool Alt { get; }

    public bool Control { get; }

    public ConsoleKey Key { get; }

    public bool Shift { get; }

    public override bool Equals(object obj) {
      if (obj is ConsoleKeyInfo consoleKeyInfo) {
        obj = new KeyInfo(consoleKeyInfo.Key, consoleKeyInfo.Modifiers);
      }

      return obj is KeyInfo other
             && other.Key == this.Key
             && other.Shift == this.Shift
             && other.Alt == this.Alt
             && other.Control == this.Control;
    }

    public override int GetHashCode() {
      return HashCode.Combine(this.Key, this.Shift, this.Alt, this.Control);
    }

    /// <summary>
    /// For example "F1", "Alt+F4" or "Ctrl+Shift+D".
    /// </summary>
    public override string ToString() {
      return (this.Control ? "Ctrl+" : string.Empty)
             + (this.Alt ? "Alt+" : string.Empty)
             + (this.Shift ? "Shift+" : string.Empty)
             + this.Key;
    }
  }
}
