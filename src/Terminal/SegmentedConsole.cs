using System;
using System.IO;
using System.Collections.Generic;

namespace Belmeto.Terminal
{
    /// <summary>
    ///     A console implementation that stores all texts out console in memory.
    ///     Easy to use like:
    ///     using(var console = new SegmentedConsole(segments))
    ///     {
    ///     console.Out.Write("Info Message!");
    ///     console.Error.WriteLine("Error Message!");
    ///     }
    ///     Note: all implementations are disposed when the console is disposed.
    /// </summary>
    public class SegmentedConsole : IConsoleSupport, IDisposable
    {
        public SegmentedConsole(ICollection<ISegment> entries) : this(new ConsoleSegmentPopulator(entries))
        {
        }

        /// <summary>
        /// Out and Error share one populator, so both streams land in one list in write order, told
        /// apart only by Type.
        /// </summary>
        public SegmentedConsole(ConsoleSegmentPopulator populator)
        {
            Populator = populator;
            // The same collection the populator fills, not a snapshot.
            Items = populator.Items;

            Out = new ConsolePopulatorWriter(SegmentType.Output, Populator);
            Error = new ConsolePopulatorWriter(SegmentType.Error, Populator);
        }

        public TextWriter Error { get; }

        public ICollection<ISegment> Items { get; }

        public TextWriter Out { get; }

        public ConsoleSegmentPopulator Populator { get; }

        /// <summary>
        /// Disposing the writers leaves Items and its segments untouched.
        /// </summary>
        public void Dispose()
        {
            Error?.Dispose();
            Out?.Dispose();
        }
    }
}
