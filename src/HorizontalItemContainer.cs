using System;
using UnityEngine;
using pumpkin.display;
using pumpkin.tweener;

/// <summary>
/// Lays out a row of items (loadout slots, reward stars) inside a container clip from the art.
/// The clip holds one item as the template: it is taken out when the container is made, and every
/// addItem adds a new item of the same class and scale at the template's y. The items are the
/// clip's children, so an item removed from the clip simply drops out of the next layout.
/// </summary>
public class HorizontalItemContainer
{
	public MovieClip mc;

	/// <summary>
	/// Space between two items; negative values make them overlap.
	/// </summary>
	public float padding = 0;

	private Type m_ItemType = typeof(MovieClip);
	private float m_ItemScaleX = 1;
	private float m_ItemScaleY = 1;
	private float m_ItemY = 0;

	public HorizontalItemContainer(MovieClip mc)
	{
		this.mc = mc;
		if (mc == null)
		{
			return;
		}

		if (mc.numChildren > 0)
		{
			DisplayObject template = mc.getChildAt(0);
			if (template is MovieClip)
			{
				m_ItemType = template.GetType();
				m_ItemScaleX = template.scaleX;
				m_ItemScaleY = template.scaleY;
				m_ItemY = template.y;
			}
		}
		mc.removeAllChildren();
	}

	public int numChildren
	{
		get
		{
			return (mc != null) ? mc.numChildren : 0;
		}
	}

	public int totalItems
	{
		get
		{
			return numChildren;
		}
	}

	public DisplayObject getChildAt(int index)
	{
		if (index < 0 || index >= numChildren)
		{
			return null;
		}
		return mc.getChildAt(index);
	}

	/// <summary>
	/// Null when there is no item at that index.
	/// </summary>
	public MovieClip getItem(int index)
	{
		return getChildAt(index) as MovieClip;
	}

	/// <summary>
	/// Adds a new item at the end of the row. Call layoutCenter once all items are added.
	/// </summary>
	public MovieClip addItem()
	{
		MovieClip item = (MovieClip)Activator.CreateInstance(m_ItemType);
		item.scaleX = m_ItemScaleX;
		item.scaleY = m_ItemScaleY;
		item.y = m_ItemY;
		mc.addChild(item);
		return item;
	}

	public void clear()
	{
		if (mc == null)
		{
			return;
		}
		for (int i = 0; i < mc.numChildren; i++)
		{
			Tweener.removeTweens(mc.getChildAt(i));
		}
		mc.removeAllChildren();
	}

	/// <summary>
	/// Places the items side by side, padding apart, with the row centred on the clip's origin.
	/// With a time above 0 the items slide to their places over that many seconds, as when a slot
	/// in the middle has just been removed.
	/// </summary>
	public void layoutCenter(float time = 0)
	{
		int count = numChildren;
		if (count == 0)
		{
			return;
		}

		float[] widths = new float[count];
		float[] leftEdges = new float[count];
		float total = 0;
		for (int i = 0; i < count; i++)
		{
			DisplayObject item = mc.getChildAt(i);
			// The bounds in the clip's space include the item's scale; the left edge is kept
			// relative to the item's x so items with any registration point line up.
			Rect bounds = item.getBounds(mc).rect;
			widths[i] = bounds.width;
			leftEdges[i] = bounds.xMin - item.x;
			total += bounds.width;
		}
		total += padding * (count - 1);

		float left = -total / 2;
		for (int i = 0; i < count; i++)
		{
			DisplayObject item = mc.getChildAt(i);
			float x = left - leftEdges[i];
			if (time > 0)
			{
				Tweener.addTween(item, Tweener.Hash("x", x, "time", time, "transition", Tweener.TransitionType.easeOutQuad));
			}
			else
			{
				item.x = x;
			}
			left += widths[i] + padding;
		}
	}
}
