/*
 * Appends segments to a caller-supplied collection, optionally stamping each with a segment type
 * first. The typed overloads overwrite whatever Type a segment already had, while the untyped ones
 * keep it. AddOutput and AddError are shortcuts for the two types.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Belmeto.Terminal
{
    public class ConsoleSegmentPopulator
    {
        public ICollection<ISegment> Items { get; }

        public ConsoleSegmentPopulator(ICollection<ISegment> items)
        {
            Items = items;
        }

        public void Add(SegmentType type, ISegment entry)
        {
            // A null entry is rejected before anything changes, so a failing single add leaves the
            // collection as it was.
            if (entry == null)
                throw new ArgumentNullException(nameof(entry));
            
            entry.Type = type;
            Items.Add(entry);
        }

        public void Add(SegmentType type, IEnumerable<ISegment> entries)
        {
            foreach (var entry in entries)
                Add(type, entry);
        }

        public void Add(ISegment entry)
        {
            if (entry == null)
                throw new ArgumentNullException(nameof(entry));
            
            Items.Add(entry);
        }

        public void Add(IEnumerable<ISegment> entries)
        {
            // The sequence is materialized and then added one by one, so a null partway through
            // throws after the earlier segments are already in the collection.
            entries.ToList().ForEach(Add);
        }

        public void AddError(ISegment entry)
        {
            Add(SegmentType.Error, entry);
        }

        public void AddError(IEnumerable<ISegment> entries)
        {
            entries.ToList().ForEach(AddError);
        }

        public void AddOutput(ISegment entry)
        {
            Add(SegmentType.Output, entry);
        }

        public void AddOutput(IEnumerable<ISegment> entries)
        {
            entries.ToList().ForEach(AddOutput);
        }
    }
}
