/*
 * Describes a colored piece of text whose colors and kind can be changed, while its text is
 * read-only.
 */
using System;

namespace Belmeto.Terminal
{
	public interface ISegment
	{
		IRgbColor Background { get; set; }
		IRgbColor Foreground { get; set; }

		string Text { get; }

		SegmentType Type { get; set; }
	}
}
