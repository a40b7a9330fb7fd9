/*
 * A TextWriter that turns written strings into segments, tags them with one fixed segment type and
 * adds them to a shared populator. Strings are split into text and newline segments, and
 * single-character writes throw.
 */
using System.IO;
using System.Text;

namespace Belmeto.Terminal
{
    public class ConsolePopulatorWriter : TextWriter
    {
        public ConsolePopulatorWriter(SegmentType type, ConsoleSegmentPopulator consoleSegments)
        {
            Type = type;
            ConsoleSegments = consoleSegments;
        }

        public ConsoleSegmentPopulator ConsoleSegments { get; }

        public SegmentType Type { get; }

        public override Encoding Encoding { get; } = Encoding.UTF8;

        public override void Write(char value)
        {
            // Base overloads that write characters one at a time, such as Write(char[]), end up
            // here as well.
            throw new System.NotSupportedException("Only Write(string) and WriteLine(string) are supported!");
        }

        public override void Write(string value)
        {
            ConsoleSegments.Add(Type, ConsoleSegmentFactory.MultiLine(value));
        }

        public override void WriteLine(string value)
        {
            ConsoleSegments.Add(Type, ConsoleSegmentFactory.MultiLine(value));
            ConsoleSegments.Add(Type, ConsoleSegmentFactory.NewLine);
        }

        public override void WriteLine()
        {
            ConsoleSegments.Add(Type, ConsoleSegmentFactory.NewLine);
        }
    }
}
