namespace Belmeto.Text {
  using System.Collections.Generic;
  using System.Text;

  public static class TextUtilities {
    /// <summary>
    /// Breaks text at spaces into lines no longer than width, joined with "\r\n". A word is never
    /// split: one longer than width stands alone on its line.
    /// </summary>
    public static string WordWrap(string text, int width) {
      var lines = new List<string>();
      var line = new StringBuilder();

      foreach (var word in (text ?? string.Empty).Split(' ')) {
        if (word.Length == 0) {
          continue;
        }

        if (line.Length > 0 && line.Length + 1 + word.Length > width) {
          lines.Add(line.ToString());
          line.Clear();
        }

        if (line.Length > 0) {
          line.Append(' ');
        }

        line.Append(word);
      }

      lines.Add(line.ToString());

      return string.Join("\r\n", lines);
    }
  }
}
