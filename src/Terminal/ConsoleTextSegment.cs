/*
 * A run of text with optional foreground and background colours and a segment type. Constructors
 * that omit a colour leave it null. ToString shows the type, the quoted text and both colours.
 */
namespace Belmeto.Terminal
{
    public class ConsoleTextSegment : ISegment
    {
        public ConsoleTextSegment(string text)
        {
            Text = text;
        }

        public ConsoleTextSegment(IRgbColor foreground, IRgbColor background, string text)
        {
            Foreground = foreground;
            Background = background;
            Text = text;
        }

        public ConsoleTextSegment(IRgbColor foreground, string text)
        {
            Foreground = foreground;
            Text = text;
        }

        public IRgbColor Background { get; set; }
        public IRgbColor Foreground { get; set; }
        public string Text { get; set; }
        public SegmentType Type { get; set; }

        public override string ToString()
        {
            return $"{Type}: `{Text}` {Foreground} on {Background}";
        }
    }
}
