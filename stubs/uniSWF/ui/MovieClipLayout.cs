// Stand-in for pumpkin.ui.MovieClipLayout (UI library not available): a clip's layout; no re-layout happens, it keeps each child's original props.
using System.Collections.Generic;
using UnityEngine;
using pumpkin.display;
using pumpkin.utils;

namespace pumpkin.ui
{
	public class MovieClipLayout
	{
		public enum LayoutVersion
		{
			V1
		}

		public class PropsHashtable : SafeHashtable
		{
			public float scaleX { get { return getFloat("scaleX"); } }
			public float scaleY { get { return getFloat("scaleY"); } }
		}

		readonly Dictionary<DisplayObject, PropsHashtable> originalProps = new Dictionary<DisplayObject, PropsHashtable>();

		public MovieClipLayout(LayoutVersion version)
		{
		}

		/// <summary>The screen size in the layout's units (the stand-in lays out at scale 1).</summary>
		public Vector2 localScreenSize
		{
			get { return new Vector2(Screen.width, Screen.height); }
		}

		/// <summary>The child's x, y, scaleX and scaleY as they were when first asked for.</summary>
		public PropsHashtable getOriginalProps(DisplayObject mc)
		{
			if (mc == null) return null;
			PropsHashtable props;
			if (!originalProps.TryGetValue(mc, out props)) {
				props = new PropsHashtable();
				props.setFloat("x", mc.x);
				props.setFloat("y", mc.y);
				props.setFloat("scaleX", mc.scaleX);
				props.setFloat("scaleY", mc.scaleY);
				originalProps[mc] = props;
			}
			return props;
		}

		/// <summary>The props after layout: the same as the original ones, as nothing is re-laid out.</summary>
		public PropsHashtable getLayoutOriginalProps(DisplayObject mc)
		{
			return getOriginalProps(mc);
		}
	}
}
