/*
 * A color given as red, green and blue byte components.
 */
namespace Belmeto.Terminal {
  public interface IRgbColor {
    byte Blue { get; }

    byte Green { get; }

    byte Red { get; }
  }
}
