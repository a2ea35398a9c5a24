// Stand-in for pumpkin.display.MovieClip (UI library not available): a symbol's clip; the swf art is not here, so it is a blank clip of one frame (or the frames the host declares).
using System.Collections.Generic;
using UnityEngine;
using pumpkin.events;
using pumpkin.ui;

namespace pumpkin.display
{
	public class MovieClip : Sprite
	{
		readonly Dictionary<int, EventDispatcher.EventCallback> m_FrameScripts = new Dictionary<int, EventDispatcher.EventCallback>();
		int m_CurrentFrame = 1;
		bool m_Playing = true;
		bool m_Backwards;
		bool m_Dragging;
		Rect m_DragBounds;
		Vector2 m_DragOffset;

		public MovieClip()
		{
		}

		/// <summary>A blank placeholder for the symbol ("swf/x.swf:Symbol"), named after the symbol.</summary>
		public MovieClip(string symbolUri)
		{
			if (symbolUri != null) {
				int colon = symbolUri.LastIndexOf(':');
				name = colon >= 0 ? symbolUri.Substring(colon + 1) : symbolUri;
			}
			// A symbol comes with the layout its screens read (mcl.localScreenSize).
			movieClipLayout = new MovieClipLayout(MovieClipLayout.LayoutVersion.V1);
			addArtChildren();
		}

		/// <summary>
		/// Host-side: children the missing art held that the code finds by class rather than by name.
		/// A clip with the key's name holds one child named after each class listed, made as the type
		/// registered for that linkage (a timeline clip if none).
		/// </summary>
		public static readonly System.Collections.Generic.Dictionary<string, string[]> artChildren = new System.Collections.Generic.Dictionary<string, string[]>();

		internal void addArtChildren()
		{
			string[] classes;
			if (name == null || !artChildren.TryGetValue(name, out classes)) return;
			foreach (string className in classes) {
				System.Type type;
				if (!pumpkin.swf.MovieClipPlayer.globalLinkages.TryGetValue(className, out type)) type = typeof(pumpkin.swf.MovieClipPlayer);
				DisplayObject child = (DisplayObject)System.Activator.CreateInstance(type);
				child.name = className;
				addChild(child);
			}
		}

		/// <summary>1-based; setting it moves there (clamped to the frames) without changing play state.</summary>
		public int currentFrame
		{
			get { return m_CurrentFrame; }
			set { m_CurrentFrame = clampFrame(value); }
		}

		public bool isPlaying
		{
			get { return m_Playing; }
		}

		/// <summary>Whether play goes back to frame 1 after the last frame (else it stops there).</summary>
		public bool looping { get; set; } = true;

		public MovieClipLayout movieClipLayout { get; set; }

		/// <summary>
		/// Host-side: how many frames the missing art's timeline held, for the clips (by name) whose
		/// code counts frames; any other placeholder has one.
		/// </summary>
		public static readonly Dictionary<string, int> artFrames = new Dictionary<string, int>();

		/// <summary>The frames the art held (artFrames), else one. No labels.</summary>
		public int totalFrames
		{
			get { int frames; return name != null && artFrames.TryGetValue(name, out frames) ? frames : 1; }
		}

		/// <summary>Runs script when playing enters frame (after the last frame, a looping clip enters frame 1 again).</summary>
		public void addFrameScript(int frame, EventDispatcher.EventCallback script)
		{
			if (script == null) m_FrameScripts.Remove(frame);
			else m_FrameScripts[frame] = script;
		}

		/// <summary>The frame of the label; -1 as there are no labels.</summary>
		public int getFrameLabel(string label)
		{
			return -1;
		}

		public void gotoAndPlay(int frame)
		{
			m_CurrentFrame = clampFrame(frame);
			m_Backwards = false;
			m_Playing = true;
		}

		/// <summary>An unknown label leaves the clip on its frame.</summary>
		public void gotoAndPlay(string label)
		{
			gotoLabel(label);
			m_Backwards = false;
			m_Playing = true;
		}

		public void gotoAndStop(int frame)
		{
			m_CurrentFrame = clampFrame(frame);
			m_Playing = false;
		}

		public void gotoAndStop(string label)
		{
			gotoLabel(label);
			m_Playing = false;
		}

		public void play()
		{
			m_Backwards = false;
			m_Playing = true;
		}

		public void playBackwards()
		{
			m_Backwards = true;
			m_Playing = true;
		}

		public void setFrame(int frame)
		{
			m_CurrentFrame = clampFrame(frame);
		}

		public void setFrameForce(int frame)
		{
			m_CurrentFrame = clampFrame(frame);
		}

		/// <summary>Each frame the clip follows the pointer (its centre on it if lockCenter), kept inside bounds (parent space).</summary>
		public void startDrag(bool lockCenter, Rect bounds)
		{
			m_Dragging = true;
			m_DragBounds = bounds;
			m_DragOffset = Vector2.zero;
			if (!lockCenter && parent != null) m_DragOffset = new Vector2(x - parent.mouseX, y - parent.mouseY);
		}

		public void stop()
		{
			m_Playing = false;
		}

		/// <summary>Stops this clip and every clip under it.</summary>
		public void stopAll()
		{
			stop();
			stopChildren(this);
		}

		public void stopDrag()
		{
			m_Dragging = false;
		}

		/// <summary>Follows a drag, advances the frame if playing (running its frame script), then ENTER_FRAME and the children.</summary>
		public override void updateFrame(CEvent e)
		{
			if (m_Dragging && parent != null) followPointer();
			if (m_Playing) advance();
			base.updateFrame(e);
		}

		internal override bool holdsArt
		{
			get { return true; }
		}

		void advance()
		{
			int next = m_CurrentFrame + (m_Backwards ? -1 : 1);
			if (next < 1 || next > totalFrames) {
				if (!looping) {
					m_Playing = false;
					return;
				}
				next = m_Backwards ? totalFrames : 1;
			}
			m_CurrentFrame = next;
			EventDispatcher.EventCallback script;
			if (m_FrameScripts.TryGetValue(next, out script)) {
				CEvent e = new CEvent(CEvent.ENTER_FRAME);
				e.target = this;
				e.currentTarget = this;
				script(e);
			}
		}

		void gotoLabel(string label)
		{
			int frame = getFrameLabel(label);
			if (frame > 0) m_CurrentFrame = clampFrame(frame);
		}

		int clampFrame(int frame)
		{
			return Mathf.Clamp(frame, 1, totalFrames);
		}

		void followPointer()
		{
			float px = parent.mouseX + m_DragOffset.x;
			float py = parent.mouseY + m_DragOffset.y;
			x = Mathf.Clamp(px, m_DragBounds.x, m_DragBounds.x + m_DragBounds.width);
			y = Mathf.Clamp(py, m_DragBounds.y, m_DragBounds.y + m_DragBounds.height);
		}

		static void stopChildren(DisplayObjectContainer c)
		{
			foreach (DisplayObject child in c.children) {
				MovieClip mc = child as MovieClip;
				if (mc != null) mc.stop();
				DisplayObjectContainer cc = child as DisplayObjectContainer;
				if (cc != null) stopChildren(cc);
			}
		}
	}
}
