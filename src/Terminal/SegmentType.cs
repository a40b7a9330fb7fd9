/*
 * Lists two segment kinds numbered from one, so the default value zero matches neither.
 */
namespace Belmeto.Terminal
{
	public enum SegmentType
	{
		Output = 1,
		Error = 2,
	}
}
