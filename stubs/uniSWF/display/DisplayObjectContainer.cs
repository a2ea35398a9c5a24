// Stand-in for pumpkin.display.DisplayObjectContainer (UI library not available): a display object with an ordered child list.
using System;
using System.Collections.Generic;
using UnityEngine;
using pumpkin.events;

namespace pumpkin.display
{
	public class DisplayObjectContainer : DisplayObject
	{
		readonly List<DisplayObject> m_Children = new List<DisplayObject>();
		// Drawn by a Sprite or Bitmap; counts in the bounds.
		internal Graphics m_Graphics;

		public DisplayObjectContainer()
		{
		}

		/// <summary>Whether the children can take pointer hits (else the container takes them itself).</summary>
		public bool mouseChildrenEnabled { get; set; } = true;

		/// <summary>The pointer position in this container's space (the stage's y runs down from the top of the screen).</summary>
		public float mouseX
		{
			get { return globalToLocal(stageMousePosition()).x; }
		}

		public float mouseY
		{
			get { return globalToLocal(stageMousePosition()).y; }
		}

		public int numChildren
		{
			get { return m_Children.Count; }
		}

		/// <summary>Adds the child on top (taking it from its old parent first); on a stage it gets ADDED_TO_STAGE.</summary>
		public DisplayObject addChild(DisplayObject child)
		{
			if (child == null) throw new ArgumentNullException("child");
			if (child == this) throw new ArgumentException("An object cannot be its own child");
			if (child.parent != null) child.parent.removeChild(child);
			m_Children.Add(child);
			child.parent = this;
			if (stage != null) child.notifyAddedToStage();
			return child;
		}

		/// <summary>The child at index, or null if there is none. On a clip, asking for the next free index adds a blank clip there, as the missing art would have held one.</summary>
		public DisplayObject getChildAt(int index)
		{
			if (index == m_Children.Count && holdsArt) return addBlankChild<MovieClip>(null);
			if (index < 0 || index >= m_Children.Count) return null;
			return m_Children[index];
		}

		/// <summary>
		/// The child at index as T (null if it is another type). On a clip, asking for the next free index
		/// adds a blank T there, as the missing art would have held one.
		/// </summary>
		public T getChildAt<T>(int index) where T : DisplayObject
		{
			if (index == m_Children.Count && holdsArt) return addBlankChild<T>(null);
			return getChildAt(index) as T;
		}

		/// <summary>
		/// The first child named name as T (null if it is another type). On a clip that has no such child,
		/// a blank T with that name is added and returned, as the missing art would have held it.
		/// </summary>
		public T getChildByName<T>(string name) where T : DisplayObject
		{
			DisplayObject child = findChild(name);
			if (child == null && artHolds(name)) return addBlankChild<T>(name);
			return child as T;
		}

		/// <summary>The first child named name; on a clip that has none, a blank clip with that name is added, else null.</summary>
		public DisplayObject getChildByName(string name)
		{
			DisplayObject child = findChild(name);
			if (child == null && artHolds(name)) return addBlankChild<MovieClip>(name);
			return child;
		}

		/// <summary>
		/// Host-side: optional children the missing art did not hold, which the code checks for null, as
		/// "parent/clip/child" names (e.g. "MessageBox1/inner/cancel_btn"); asking for one answers null.
		/// </summary>
		public static readonly HashSet<string> artLacks = new HashSet<string>();

		bool artHolds(string name)
		{
			return holdsArt && !artLacks.Contains((parent != null ? parent.name : "") + "/" + this.name + "/" + name);
		}

		DisplayObject findChild(string name)
		{
			foreach (DisplayObject child in m_Children) {
				if (child.name == name) return child;
			}
			return null;
		}

		public void removeAllChildren()
		{
			foreach (DisplayObject child in m_Children) child.parent = null;
			m_Children.Clear();
		}

		/// <summary>Removes the child; null if it is not a child of this container.</summary>
		public DisplayObject removeChild(DisplayObject child)
		{
			if (child == null || !m_Children.Remove(child)) return null;
			child.parent = null;
			return child;
		}

		public DisplayObject removeChildAt(int index)
		{
			return removeChild(getChildAt(index));
		}

		/// <summary>Moves the child to index (clamped to the child list); 0 is the bottom.</summary>
		public void setChildIndex(DisplayObject child, int index)
		{
			if (child == null || !m_Children.Remove(child)) return;
			m_Children.Insert(Mathf.Clamp(index, 0, m_Children.Count), child);
		}

		/// <summary>Sends ENTER_FRAME, then updates each child still in the container.</summary>
		public override void updateFrame(CEvent e)
		{
			base.updateFrame(e);
			foreach (DisplayObject child in m_Children.ToArray()) {
				if (child.parent == this) child.updateFrame(e);
			}
		}

		/// <summary>Whether this is art (a clip) that makes the children it is asked for.</summary>
		internal virtual bool holdsArt
		{
			get { return false; }
		}

		internal List<DisplayObject> children
		{
			get { return m_Children; }
		}

		internal override bool drawnBounds(out Rect bounds)
		{
			bounds = new Rect();
			return m_Graphics != null && m_Graphics.getBounds(out bounds);
		}

		internal override bool childrenBounds(out Rect bounds)
		{
			bounds = new Rect();
			bool has = false;
			foreach (DisplayObject child in m_Children) {
				Rect r = child.getMatrix().transformRect(child.localBounds());
				bounds = has ? union(bounds, r) : r;
				has = true;
			}
			return has;
		}

		internal override void notifyAddedToStage()
		{
			DisplayObject[] snapshot = m_Children.ToArray();
			base.notifyAddedToStage();
			foreach (DisplayObject child in snapshot) {
				if (child.parent == this) child.notifyAddedToStage();
			}
		}

		T addBlankChild<T>(string name) where T : DisplayObject
		{
			T child;
			try {
				// a clip the art placed is a timeline player
				child = (T)Activator.CreateInstance(typeof(T) == typeof(MovieClip) ? typeof(pumpkin.swf.MovieClipPlayer) : typeof(T));
			} catch (MemberAccessException) {
				return null;
			}
			child.name = name;
			addChild(child);
			if (child is MovieClip) (child as MovieClip).addArtChildren();
			return child;
		}

		static Vector2 stageMousePosition()
		{
			Vector3 m = Input.mousePosition;
			return new Vector2(m.x, Screen.height - m.y);
		}
	}
}
