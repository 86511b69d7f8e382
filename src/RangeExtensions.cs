using UnityEngine.SocialPlatforms;

/// <summary>
/// Row range helpers for UITableView: a range covers rows from, from + 1, ..., from + count - 1.
/// </summary>
public static class RangeExtensions
{
	public static bool Contains(this Range range, int index)
	{
		return index >= range.from && index < range.from + range.count;
	}
	
	public static int Last(this Range range)
	{
		return range.from + range.count - 1;
	}
}
