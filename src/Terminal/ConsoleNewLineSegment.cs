/*
 * A segment that stands for one line break: its text is the platform newline, and ToString shows a
 * placeholder instead.
 */
using System;

namespace Belmeto.Terminal
{
    public class ConsoleNewLineSegment : ISegment
    {
        public SegmentType Type { get; set; }

        public override string ToString()
        {
            return $"{Type}: {{NewLine}}";
        }

        public IRgbColor Background { get; set; }
        public IRgbColor Foreground { get; set; }

        public string Text { get; } = Environment.NewLine;
    }
}
