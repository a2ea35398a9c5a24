using System.Collections.Generic;
using pumpkin.display;

/// <summary>
/// Orders display objects by y, top first, so objects lower on a top-down map are drawn over the
/// ones behind them. Objects on the same y keep no particular order.
/// </summary>
public class DisplayObjectYSorter : IComparer<DisplayObject>
{
	public DisplayObjectYSorter()
	{
	}

	public int Compare(DisplayObject a, DisplayObject b)
	{
		if (a == b)
		{
			return 0;
		}
		if (a == null)
		{
			return -1;
		}
		if (b == null)
		{
			return 1;
		}
		return a.y.CompareTo(b.y);
	}
}
