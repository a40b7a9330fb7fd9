/*
 * Supplies one writer for standard output and one for errors.
 */
namespace Belmeto.Terminal {
  using System.IO;

  public interface IConsoleSupport {
    TextWriter Error { get; }

    TextWriter Out { get; }
  }
}
