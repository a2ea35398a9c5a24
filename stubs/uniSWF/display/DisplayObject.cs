// Stand-in for pumpkin.display.DisplayObject (UI library not available): a node of the display tree with its transform and bounds; nothing is drawn.
using UnityEngine;
using pumpkin.events;
using pumpkin.geom;
using pumpkin.ui;

namespace pumpkin.display
{
	public class DisplayObject : EventDispatcher
	{
		float m_ScaleX = 1;
		float m_ScaleY = 1;
		// A size given to an object with nothing in it, in its own space (-1: none).
		float m_ExplicitWidth = -1;
		float m_ExplicitHeight = -1;

		public DisplayObject()
		{
			srcTransformInfo = new TransformInfo();
		}

		public string name { get; set; }
		public DisplayObjectContainer parent { get; internal set; }
		public float x { get; set; }
		public float y { get; set; }
		public float scaleX { get { return m_ScaleX; } set { m_ScaleX = value; } }
		public float scaleY { get { return m_ScaleY; } set { m_ScaleY = value; } }
		/// <summary>Degrees, clockwise.</summary>
		public float rotation { get; set; }
		public float alpha { get; set; } = 1;
		public bool visible { get; set; } = true;
		public bool mouseEnabled { get; set; } = true;
		public BlendMode blendMode { get; set; }
		public Rect clipRect { get; set; }
		public Color colorTransform { get; set; } = Color.white;
		public object userData { get; set; }
		public float zWorldOffset { get; set; }

		/// <summary>The size the art gave the object (a text field's box; 0 for a blank object).</summary>
		public float srcWidth { get; internal set; }
		public float srcHeight { get; internal set; }
		/// <summary>The transform the art placed the object with: here, the one it was created with.</summary>
		public TransformInfo srcTransformInfo { get; internal set; }

		/// <summary>The stage the object is on (the root of its tree if that is a Stage), else null.</summary>
		public Stage stage
		{
			get {
				DisplayObject d = this;
				while (d.parent != null) d = d.parent;
				return d as Stage;
			}
		}

		/// <summary>The width of its bounds in the parent's space. Setting it scales an object with content; an empty one just keeps the size.</summary>
		public virtual float width
		{
			get { return getMatrix().transformRect(localBounds()).width; }
			set {
				Rect content;
				if (contentAndChildBounds(out content) && content.width != 0) {
					m_ScaleX = value / content.width;
				} else {
					m_ExplicitWidth = m_ScaleX != 0 ? value / Mathf.Abs(m_ScaleX) : value;
				}
			}
		}

		public virtual float height
		{
			get { return getMatrix().transformRect(localBounds()).height; }
			set {
				Rect content;
				if (contentAndChildBounds(out content) && content.height != 0) {
					m_ScaleY = value / content.height;
				} else {
					m_ExplicitHeight = m_ScaleY != 0 ? value / Mathf.Abs(m_ScaleY) : value;
				}
			}
		}

		/// <summary>The bounds in the space of targetCoordinateSpace; null means the object's own space.</summary>
		public Rectangle getBounds(DisplayObject targetCoordinateSpace = null)
		{
			Rect r = boundsIn(targetCoordinateSpace);
			return new Rectangle(r.x, r.y, r.width, r.height);
		}

		public void getBoundsRef(DisplayObject targetCoordinateSpace, ref Rect result)
		{
			result = boundsIn(targetCoordinateSpace);
		}

		/// <summary>The matrix from this object's space to the root's (stage) space.</summary>
		public Matrix getFullMatrix()
		{
			Matrix m = getMatrix();
			for (DisplayObject p = parent; p != null; p = p.parent) m = Matrix.multiply(p.getMatrix(), m);
			return m;
		}

		/// <summary>The matrix from this object's space to its parent's.</summary>
		public Matrix getMatrix()
		{
			return Matrix.fromTransform(x, y, m_ScaleX, m_ScaleY, rotation);
		}

		/// <summary>The layout of the nearest clip up the parents (this one included) that has one.</summary>
		public MovieClipLayout getMovieClipLayoutFromChild()
		{
			for (DisplayObject d = this; d != null; d = d.parent) {
				MovieClip mc = d as MovieClip;
				if (mc != null && mc.movieClipLayout != null) return mc.movieClipLayout;
			}
			return null;
		}

		public Vector2 globalToLocal(Vector2 point)
		{
			return getFullMatrix().inverse().transformPoint(point);
		}

		public Vector2 localToGlobal(Vector2 point)
		{
			return getFullMatrix().transformPoint(point);
		}

		/// <summary>Puts the object back where info says (position, scale, rotation).</summary>
		public virtual void setTransformInfo(TransformInfo info)
		{
			if (info == null) return;
			x = info.matrix.tx;
			y = info.matrix.ty;
			m_ScaleX = info.cachedScale.x;
			m_ScaleY = info.cachedScale.y;
			rotation = (float)(System.Math.Atan2(info.matrix.b, info.matrix.a) * 180.0 / System.Math.PI);
		}

		/// <summary>Called once a frame for every object on a ticking stage; sends ENTER_FRAME to its listeners.</summary>
		public virtual void updateFrame(CEvent e)
		{
			if (hasListeners(CEvent.ENTER_FRAME)) dispatchEvent(new CEvent(CEvent.ENTER_FRAME));
		}

		public override string ToString()
		{
			return GetType().Name + (string.IsNullOrEmpty(name) ? "" : " '" + name + "'");
		}

		internal override EventDispatcher eventParent
		{
			get { return parent; }
		}

		/// <summary>What the object draws itself (graphics, bitmap, text), in its own space; false if nothing.</summary>
		internal virtual bool drawnBounds(out Rect bounds)
		{
			bounds = new Rect();
			return false;
		}

		/// <summary>The children's bounds in this object's space; false if it has none.</summary>
		internal virtual bool childrenBounds(out Rect bounds)
		{
			bounds = new Rect();
			return false;
		}

		/// <summary>What the object itself covers (a size given to it included, its children not): where it takes a hit.</summary>
		internal bool ownBounds(out Rect bounds)
		{
			bool has = drawnBounds(out bounds);
			if (m_ExplicitWidth >= 0 || m_ExplicitHeight >= 0) {
				Rect given = new Rect(0, 0, Mathf.Max(m_ExplicitWidth, 0), Mathf.Max(m_ExplicitHeight, 0));
				bounds = has ? union(bounds, given) : given;
				has = true;
			}
			return has;
		}

		/// <summary>Drawn content and children, without a size given to an empty object.</summary>
		bool contentAndChildBounds(out Rect bounds)
		{
			bool has = drawnBounds(out bounds);
			Rect children;
			if (childrenBounds(out children)) {
				bounds = has ? union(bounds, children) : children;
				has = true;
			}
			return has;
		}

		/// <summary>Everything in the object, in its own space (an empty rect at 0,0 if nothing).</summary>
		internal Rect localBounds()
		{
			Rect own, children;
			bool hasOwn = ownBounds(out own);
			bool hasChildren = childrenBounds(out children);
			if (hasOwn && hasChildren) return union(own, children);
			if (hasOwn) return own;
			if (hasChildren) return children;
			return new Rect();
		}

		internal Rect boundsIn(DisplayObject targetCoordinateSpace)
		{
			Rect local = localBounds();
			if (targetCoordinateSpace == null || targetCoordinateSpace == this) return local;
			Matrix toTarget = Matrix.multiply(targetCoordinateSpace.getFullMatrix().inverse(), getFullMatrix());
			return toTarget.transformRect(local);
		}

		internal static Rect union(Rect a, Rect b)
		{
			float minX = Mathf.Min(a.x, b.x);
			float minY = Mathf.Min(a.y, b.y);
			float maxX = Mathf.Max(a.x + a.width, b.x + b.width);
			float maxY = Mathf.Max(a.y + a.height, b.y + b.height);
			return new Rect(minX, minY, maxX - minX, maxY - minY);
		}

		/// <summary>Sends ADDED_TO_STAGE to this object, then to everything under it.</summary>
		internal virtual void notifyAddedToStage()
		{
			dispatchEvent(new CEvent(CEvent.ADDED_TO_STAGE));
		}
	}
}
