// Stand-in for pumpkin.display.Stage (UI library not available): the root of a display tree, the size of the screen.
using UnityEngine;
using pumpkin.events;

namespace pumpkin.display
{
	public class Stage : DisplayObjectContainer
	{
		float m_StageWidth;
		float m_StageHeight;

		public Stage()
		{
			name = "stage";
			m_StageWidth = Screen.width;
			m_StageHeight = Screen.height;
		}

		/// <summary>The stage's size is the screen's; setting it does nothing.</summary>
		public override float width
		{
			get { return m_StageWidth; }
			set { }
		}

		public override float height
		{
			get { return m_StageHeight; }
			set { }
		}

		/// <summary>The topmost visible, mouse-enabled object whose own content covers pos (stage space), or null.</summary>
		public DisplayObject getObjectUnderPoint(Vector2 pos)
		{
			for (int i = numChildren - 1; i >= 0; i--) {
				DisplayObject hit = objectUnderPoint(getChildAt(i), pos);
				if (hit != null) return hit;
			}
			return null;
		}

		/// <summary>Follows the screen size; sends RESIZE when it changes.</summary>
		internal void resize(float w, float h)
		{
			if (w == m_StageWidth && h == m_StageHeight) return;
			m_StageWidth = w;
			m_StageHeight = h;
			dispatchEvent(new CEvent(CEvent.RESIZE));
		}

		static DisplayObject objectUnderPoint(DisplayObject d, Vector2 pos)
		{
			if (!d.visible) return null;
			DisplayObjectContainer c = d as DisplayObjectContainer;
			if (c != null && c.mouseChildrenEnabled) {
				for (int i = c.numChildren - 1; i >= 0; i--) {
					DisplayObject hit = objectUnderPoint(c.getChildAt(i), pos);
					if (hit != null) return hit;
				}
			}
			Rect own;
			if (!d.mouseEnabled) return null;
			if (c != null && !c.mouseChildrenEnabled) {
				own = d.localBounds();
			} else if (!d.ownBounds(out own)) {
				return null;
			}
			Vector2 local = d.globalToLocal(pos);
			return own.Contains(local) ? d : null;
		}
	}
}
