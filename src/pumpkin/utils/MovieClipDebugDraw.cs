/*
 * Debug helpers for a display tree. drawBounds overlays translucent rectangles showing the bounds
 * of every container, and dumpHierarchy returns an indented text listing of the container graph.
 * Both walk the tree depth-first and recurse only into DisplayObjectContainer children, so plain
 * leaf objects are neither outlined nor printed.
 */
using System.Collections.Generic;
using UnityEngine;
using pumpkin.swf;
using pumpkin.display;
using pumpkin.events;
using pumpkin.geom;
using pumpkin.text;
using pumpkin.ui;

namespace pumpkin.utils
{
	public class MovieClipDebugDraw
	{
		public class DebugDrawOptions
		{
			public bool drawRegistration = false;
			public Color boundsColor = new Color(1, 0, 0, 0.1f);
			public Color registrationColor = Color.white;
			public bool drawTextFieldBounds = true;
			public Color textFieldColor = new Color(0, 1, 0, 0.3f);
		}

		public class DebugDrawSprite : Sprite {};

		public static void drawBounds(DisplayObjectContainer parent, DebugDrawOptions options = null)
		{
			if (options == null) options = new DebugDrawOptions();

			Rectangle r = parent.getBounds(null);
			Sprite spr = new DebugDrawSprite();
			spr.graphics.drawSolidRectangle(options.boundsColor, r.x, r.y, r.width, r.height);

			if (options.drawRegistration)
			{
				spr.graphics.drawSolidRectangle(options.registrationColor, 0, 0, 8, 8);
			}

			if (parent is BitmapTextField && options.drawTextFieldBounds)
			{
				BitmapTextField tf = parent as BitmapTextField;
				// Text fields also get their source size drawn from the same origin as the bounds
				// rectangle.
				spr.graphics.drawSolidRectangle(options.textFieldColor, r.x, r.y, tf.srcWidth, tf.srcHeight);
			}

			// Children are gathered before recursing, and the overlay sprite is added only after
			// the scan, so the new sprite is not outlined by this call. Each call adds a fresh
			// sprite to every container, so repeated calls stack overlays.
			List<DisplayObjectContainer> containers = new List<DisplayObjectContainer>();
			for (int i = 0; i < parent.numChildren; i++)
			{
				DisplayObject child = parent.getChildAt(i);
				if (child is DisplayObjectContainer)
				{
					containers.Add(child as DisplayObjectContainer);
				}
			}
			for (int i = 0; i < containers.Count; i++)
			{
				drawBounds(containers[i], options);
			}

			parent.addChild(spr);
		}


		/**
		 * Prints entire DisplayObject graph
		 */
		public static string dumpHierarchy(DisplayObjectContainer parent, int depth = 0, bool detailed = false, bool renderOps = false)
		{
			string r = string.Empty;

			string indent = string.Empty;
			// Two spaces per level, so depth 2 gives a four-space indent.
			for (int j = 0; j < depth; j++)
			{
				indent += "  ";
			}

			r += indent + "[" + depth + "] " + parent;

			if (detailed)
			{
				// Details are appended to the same line as the object, before the newline.
				r += indent + "x=" + parent.x + ", y=" + parent.y + ", width=" +
					parent.width + ", height=" + parent.height + ", scaleX=" + parent.scaleX +
					", scaleY=" + parent.scaleY + ", matrix=" + parent.getMatrix();
			}

			if (renderOps && parent is Sprite)
			{
				r += "\n";
				Sprite spr = parent as Sprite;
				for (int i = 0; i < spr.graphics.drawOPs.Count; i++)
				{
					GraphicsDrawOP op = spr.graphics.drawOPs[i];
					r += indent + " OP[" + i + "] color=" + op.color + ", drawWidth=" +
						op.drawWidth + ", drawHeight=" + op.drawHeight;
				}
				r += "\n";
			}

			r += "\n";

			// Skip text field inner workings unless asked
			if (parent is TextField && !renderOps)
			{
				return r;
			}

			// Recursively print all child DisplayObjects

			for (int i = 0; i < parent.numChildren; i++)
			{
				DisplayObject child = parent.getChildAt(i);
				if (child is DisplayObjectContainer)
				{
					r += dumpHierarchy(child as DisplayObjectContainer, depth + 1, detailed, renderOps);
				}
			}

			return r;
		}

	}
}
