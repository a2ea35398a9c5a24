// Stand-in for pumpkin.events.EventDispatcher (UI library not available): listeners per event type; dispatch runs capture, target and bubble phases.
using System.Collections.Generic;

namespace pumpkin.events
{
	public class EventDispatcher
	{
		public delegate void EventCallback(CEvent e);

		readonly Dictionary<string, List<EventDelegate>> m_Listeners = new Dictionary<string, List<EventDelegate>>();

		public EventDispatcher()
		{
		}

		public void addEventListener(string type, EventCallback listener)
		{
			addEventListener(type, listener, false);
		}

		/// <summary>Adding the same listener twice for a type and phase keeps one.</summary>
		public void addEventListener(string type, EventCallback listener, bool useCapture)
		{
			if (type == null || listener == null) return;
			List<EventDelegate> list;
			if (!m_Listeners.TryGetValue(type, out list)) {
				list = new List<EventDelegate>();
				m_Listeners[type] = list;
			}
			if (indexOf(list, listener, useCapture) < 0) list.Add(new EventDelegate(type, listener, useCapture));
		}

		public void removeEventListener(string type, EventCallback listener)
		{
			removeEventListener(type, listener, false);
		}

		public void removeEventListener(string type, EventCallback listener, bool useCapture)
		{
			List<EventDelegate> list;
			if (type == null || !m_Listeners.TryGetValue(type, out list)) return;
			int i = indexOf(list, listener, useCapture);
			if (i >= 0) list.RemoveAt(i);
		}

		public void removeAllEventListeners(string type)
		{
			if (type != null) m_Listeners.Remove(type);
		}

		public Dictionary<string, List<EventDelegate>> getEventListeners()
		{
			return m_Listeners;
		}

		/// <summary>
		/// Sets the target, runs the capture listeners of the parents (outermost first), the target's own
		/// listeners, then, if the event bubbles, each parent's listeners up to the root, with
		/// currentTarget set to whoever's listener runs. cancel() stops it after the current dispatcher.
		/// Returns false if a listener cancelled the event.
		/// </summary>
		public bool dispatchEvent(CEvent e)
		{
			e.target = this;
			e.propagationStopped = false;
			List<EventDispatcher> parents = new List<EventDispatcher>();
			for (EventDispatcher p = eventParent; p != null; p = p.eventParent) parents.Add(p);

			for (int i = parents.Count - 1; i >= 0 && !e.propagationStopped; i--) parents[i].invokeListeners(e, true);
			if (!e.propagationStopped) invokeListeners(e, false);
			if (e.bubbles) {
				for (int i = 0; i < parents.Count && !e.propagationStopped; i++) parents[i].invokeListeners(e, false);
			}
			return !e.isCancelled();
		}

		/// <summary>The same as dispatchEvent.</summary>
		public bool fireEvent(CEvent e)
		{
			return dispatchEvent(e);
		}

		/// <summary>Where a bubbling event goes next (a display object's parent).</summary>
		internal virtual EventDispatcher eventParent
		{
			get { return null; }
		}

		internal bool hasListeners(string type)
		{
			List<EventDelegate> list;
			return m_Listeners.TryGetValue(type, out list) && list.Count > 0;
		}

		void invokeListeners(CEvent e, bool capturePhase)
		{
			List<EventDelegate> list;
			if (e.type == null || !m_Listeners.TryGetValue(e.type, out list) || list.Count == 0) return;
			// Listeners added or removed while dispatching take effect from the next dispatch.
			EventDelegate[] snapshot = list.ToArray();
			for (int i = 0; i < snapshot.Length; i++) {
				if (snapshot[i].useCapture != capturePhase) continue;
				e.currentTarget = this;
				snapshot[i].callback(e);
			}
		}

		static int indexOf(List<EventDelegate> list, EventCallback listener, bool useCapture)
		{
			for (int i = 0; i < list.Count; i++) {
				if (list[i].useCapture == useCapture && Equals(list[i].delegateCallback, listener)) return i;
			}
			return -1;
		}
	}
}
