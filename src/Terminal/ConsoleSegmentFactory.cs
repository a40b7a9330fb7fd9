/*
 * Builds console segments from strings: a single text segment, a text segment followed by a
 * newline, or multi-line text split into text and newline segments. Overloads without colours pass
 * null for foreground and background. The sequence methods are iterators, so segments are created
 * only when the result is enumerated.
 */
using System.Collections.Generic;
using System.Linq;

namespace Belmeto.Terminal
{
    public class ConsoleSegmentFactory
    {
        /// <summary>
        /// Creates a fresh segment on each read, so populators, which overwrite Type, never share
        /// one instance between entries.
        /// </summary>
        public static ISegment NewLine => new ConsoleNewLineSegment();

        public static IEnumerable<ISegment> Concat(params IEnumerable<ISegment>[] entriesArray)
        {
            foreach (var entries in entriesArray)
                foreach (var entry in entries)
                    yield return entry;
        }

        /// <summary>
        /// Returns the array itself viewed as a sequence, without copying it.
        /// </summary>
        public static IEnumerable<ISegment> Concat(params ISegment[] entries)
        {
            return entries.AsEnumerable();
        }


        public static IEnumerable<ISegment> MultiLine(IRgbColor foreground, IRgbColor background, string text)
        {
            // CRLF is normalized before lone CR, so "a\r\nb\rc" becomes the three lines a, b and c
            // with no empty line from the CRLF.
            var lines = text
                .Replace("\r\n", "\n")
                .Replace("\r", "\n")
                .Split('\n');
            for (var index = 0; index < lines.Length; index++)
            {
                // A newline goes before every line but the first, so "a\n" gives text a followed
                // by one newline and no empty text segment.
                if (index > 0)
                    yield return new ConsoleNewLineSegment();
                
                // Empty lines emit nothing, so "\n\n" yields just two newline segments.
                if (lines[index].Length > 0)
                    yield return new ConsoleTextSegment(foreground, background, lines[index]);
            }
        }

        public static IEnumerable<ISegment> MultiLine(IRgbColor foreground, string text)
        {
            return MultiLine(foreground, null, text);
        }

        public static IEnumerable<ISegment> MultiLine(string text)
        {
            return MultiLine(null, null, text);
        }

        public static ISegment SingleLine(IRgbColor foreground, IRgbColor background, string text)
        {
            return new ConsoleTextSegment(foreground, background, text);
        }

        public static ISegment SingleLine(IRgbColor foreground, string text)
        {
            return SingleLine(foreground, null, text);
        }

        public static ISegment SingleLine(string text)
        {
            return SingleLine(null, null, text);
        }


        public static IEnumerable<ISegment> SingleLineWithNewLine(IRgbColor foreground, IRgbColor background, string text)
        {
            yield return new ConsoleTextSegment(foreground, background, text);
            yield return NewLine;
        }

        public static IEnumerable<ISegment> SingleLineWithNewLine(IRgbColor foreground, string text)
        {
            return SingleLineWithNewLine(foreground, null, text);
        }

        public static IEnumerable<ISegment> SingleLineWithNewLine(string text)
        {
            return SingleLineWithNewLine(null, null, text);
        }
    }
}
