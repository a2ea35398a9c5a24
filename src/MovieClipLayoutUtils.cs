/*
 * Snapshots and reads back the original position and scale of MovieClip children, stored in their
 * parent's MovieClipLayout. cacheScreenOriginalProps fires a LAYOUT_GUI event on the clip and then
 * records x, y, scaleX and scaleY for each MovieClip child through getOriginalPropsAny. That
 * method fills a key only while it is absent, so the first values captured are kept. The getSrc
 * and getScale accessors return those stored values. They return the clip's live values instead
 * when its parent is not a MovieClip or has no layout.
 */
using UnityEngine;

using pumpkin.ui;

using pumpkin.display;
using pumpkin.events;
using pumpkin.geom;
using pumpkin.swf;
using pumpkin.utils;

using pumpkin.text;
using pumpkin.core.net;

public class MovieClipLayoutUtils : MonoBehaviour {

	public static float getSrcX(MovieClip mc)
	{
		MovieClipLayout layout = getMovieClipLayoutFromChild(mc);
		if (layout == null) return mc.x;
		// Position is read through getOriginalProps, while scale below comes through
		// getLayoutOriginalProps, a different lookup.
		return layout.getOriginalProps(mc).getFloat("x");
	}
	
	public static float getSrcY(MovieClip mc)
	{
		MovieClipLayout layout = getMovieClipLayoutFromChild(mc);
		if (layout == null) return mc.y;
		return layout.getOriginalProps(mc).getFloat("y");
	}
	
	public static float getScaleX(MovieClip mc)
	{
		MovieClipLayout layout = getMovieClipLayoutFromChild(mc);
		if (layout == null) return mc.scaleX;
		return layout.getLayoutOriginalProps(mc).getFloat("scaleX");
	}
	
	public static float getScaleY(MovieClip mc)
	{
		MovieClipLayout layout = getMovieClipLayoutFromChild(mc);
		if (layout == null) return mc.scaleY;
		return layout.getLayoutOriginalProps(mc).getFloat("scaleY");
	}

	public static MovieClipLayout getMovieClipLayoutFromChild(DisplayObject childMc)
	{
		if (!(childMc.parent is MovieClip)) {
			return null;
		}
		MovieClipLayout layout = (childMc.parent as MovieClip).movieClipLayout;
		return layout;
	}
	
	/**
	 * Cache original x, y coordinates - this will help with supporting
	 * multiple aspect ratios without increasing the source graphics artwork
	 */
	public static void cacheScreenOriginalProps(MovieClip mc, DisplayObject[] childList = null)
	{
		// Dispatched before the children are read, so handlers run before any values are recorded.
		mc.dispatchEvent(new CEvent(LayoutGUIEvent.LAYOUT_GUI));
		if (childList != null)
		{
			for (int i = 0; i < childList.Length; i++)
			{
				DisplayObject child = childList[i];
				if (child is MovieClip) getOriginalPropsAny(child as MovieClip);
			}
		}
		else
		{
			// Cache all children
			for (int i = 0; i < mc.numChildren; i++)
			{
				DisplayObject child = mc.getChildAt(i);
				if (child is MovieClip) getOriginalPropsAny(child as MovieClip);

			}
		}
	}	
	
	public static SafeHashtable getOriginalPropsAny(MovieClip mc)
	{
		MovieClipLayout layout = getMovieClipLayoutFromChild(mc);
		if (layout == null)
		{
			// Some in-line graphics dont have a layout object
			// so just create one.
			
			// This is to combat the MovieClipLayout being null.
			layout = new MovieClipLayout(MovieClipLayout.LayoutVersion.V1);
			(mc.parent as MovieClip).movieClipLayout = layout;
		}
		
		SafeHashtable layoutProps = layout.getOriginalProps(mc);
		if (layoutProps == null)
		{
			UnityEngine.Debug.LogWarning("getOriginalProps() returned null for: " + mc);
			// The empty table returned here is not stored, so values written into it are lost.
			return new SafeHashtable();
		}

		if (!layoutProps.hasKey("scaleX"))
		{
			layoutProps.setFloat("scaleX", mc.scaleX);
			layoutProps.setFloat("scaleY", mc.scaleY);
		}
		
		if (!layoutProps.hasKey("x"))
		{			
			layoutProps.setFloat("x", mc.x);
			layoutProps.setFloat("y", mc.y);
		}
		return layoutProps;	
	}
}
