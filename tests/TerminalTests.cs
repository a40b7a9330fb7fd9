/*
 * Covers the Belmeto.Terminal segment model: hooking console output into typed segments, splitting
 * text at line breaks, joining segment sequences, the populator that stamps types, and the mapping
 * between console colours and RGB. Describe turns segments into short strings of type and text, so
 * each test compares a plain list.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Belmeto.Terminal;
using Xunit;

namespace Belmeto.Tests
{
    public class TerminalTests
    {
        [Fact]
        public void HookedConsoleOutputBecomesTypedSegmentsInWriteOrder()
        {
            var originalOut = Console.Out;
            var originalError = Console.Error;
            var previous = new StringWriter();
            var items = new List<ISegment>();
            Console.SetOut(previous);

            try
            {
                // SegmentedConsole collects into items, and ConsoleHooker routes Console.Out and
                // Console.Error into it until disposed.
                using (var console = new SegmentedConsole(items))
                using (new ConsoleHooker(console))
                {
                    Console.Write("out");
                    Console.Error.WriteLine("error");
                    Console.WriteLine(" line");
                }

                // After dispose both writers are back: Error is the original, and Out is the
                // StringWriter set before hooking.
                Assert.Same(originalError, Console.Error);
                Console.Write("back");
                Assert.Equal("back", previous.ToString());
            }
            finally
            {
                Console.SetOut(originalOut);
            }

            // Each write becomes one segment in call order, and WriteLine adds a separate new-line
            // segment after its text, typed like the stream it went to.
            Assert.Equal(new[] { "Output:out", "Error:error", "Error:\n", "Output: line", "Output:\n" }, Describe(items));
            Assert.IsType<ConsoleNewLineSegment>(items[2]);
        }

        [Fact]
        public void MultiLineGivesOneNewLineSegmentForEachBreakStyle()
        {
            // \r\n, \r and \n each give one break, and two \n in a row give two breaks with no
            // empty text between them.
            Assert.Equal(new[] { "a", "\n", "b", "\n", "c", "\n", "\n", "d" },
                Describe(ConsoleSegmentFactory.MultiLine("a\r\nb\rc\n\nd")));
            // Empty text gives no segments at all, not one empty segment.
            Assert.Empty(ConsoleSegmentFactory.MultiLine(string.Empty));
            Assert.Equal(new[] { "x", "\n" }, Describe(ConsoleSegmentFactory.SingleLineWithNewLine("x")));
        }

        [Fact]
        public void ConcatKeepsOrder()
        {
            Assert.Equal(new[] { "a", "b", "c" },
                Describe(ConsoleSegmentFactory.Concat(ConsoleSegmentFactory.MultiLine("a"), new[] { ConsoleSegmentFactory.SingleLine("b"), ConsoleSegmentFactory.SingleLine("c") })));
            // Concat keeps its arguments' order rather than sorting them.
            Assert.Equal(new[] { "c", "a" },
                Describe(ConsoleSegmentFactory.Concat(ConsoleSegmentFactory.SingleLine("c"), ConsoleSegmentFactory.SingleLine("a"))));
        }

        [Fact]
        public void PopulatorSetsTheTypeOnlyWhenOneIsGivenAndRefusesNull()
        {
            var items = new List<ISegment>();
            var populator = new ConsoleSegmentPopulator(items);

            populator.Add(SegmentType.Error, ConsoleSegmentFactory.SingleLine("typed"));
            // The untyped Add keeps the type the segment already has.
            populator.Add(new ConsoleTextSegment("kept") { Type = SegmentType.Error });
            populator.AddOutput(ConsoleSegmentFactory.MultiLine("x\ny"));

            Assert.Equal(new[] { "Error:typed", "Error:kept", "Output:x", "Output:\n", "Output:y" }, Describe(items));
            Assert.Throws<ArgumentNullException>(() => populator.Add(SegmentType.Output, (ISegment)null));
            Assert.Throws<ArgumentNullException>(() => populator.Add((ISegment)null));
            // The populator writer is expected to reject single-character writes with
            // NotSupportedException.
            Assert.Throws<NotSupportedException>(() => new ConsolePopulatorWriter(SegmentType.Output, populator).Write('c'));
        }

        [Fact]
        public void EachConsoleColorGoesToItsRgbValueAndBack()
        {
            foreach (var color in Enum.GetValues<ConsoleColor>())
            {
                var rgb = RgbConsoleColor.Create(color);
                // Each of the 16 colours must map to an RGB value whose closest console colour is
                // itself, so no two colours share a value.
                Assert.Equal(color, RgbConsoleColor.ConvertToClosesConsoleColor(rgb.Red, rgb.Green, rgb.Blue));
            }

            // An inexact RGB value still maps to the nearest console colour, here DarkYellow.
            Assert.Equal(ConsoleColor.DarkYellow, RgbConsoleColor.ConvertToClosesConsoleColor(250, 160, 10));
        }

        /// <summary>
        /// Each segment as its type (when set) and its text, with a line break as "\n".
        /// </summary>
        private static IEnumerable<string> Describe(IEnumerable<ISegment> segments)
        {
            // Type 0 counts as unset and gets no prefix, and a new-line segment shows as "\n"
            // instead of its text.
            return segments.Select(s => (s.Type == 0 ? string.Empty : s.Type + ":") + (s is ConsoleNewLineSegment ? "\n" : s.Text)).ToList();
        }
    }
}
