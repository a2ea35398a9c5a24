using System.Collections.Generic;

namespace pumpkin.core.events
{
	/// <summary>
	/// Keeps listeners per event type and calls them, in the order they were added, when an event
	/// of that type is dispatched.
	/// </summary>
	public class EventDispatcher
	{
		public delegate void EventCallback(CoreEvent e);

		protected Dictionary<string, List<EventCallback>> m_Listeners = new Dictionary<string, List<EventCallback>>();

		public EventDispatcher()
		{
		}

		/// <summary>
		/// A listener already registered for the type is not added twice.
		/// </summary>
		public void addEventListener(string type, EventCallback listener)
		{
			if (listener == null) return;
			List<EventCallback> list;
			if (!m_Listeners.TryGetValue(type, out list)) {
				list = new List<EventCallback>();
				m_Listeners[type] = list;
			}
			if (!list.Contains(listener)) list.Add(listener);
		}

		public void removeEventListener(string type, EventCallback listener)
		{
			List<EventCallback> list;
			if (m_Listeners.TryGetValue(type, out list)) {
				list.Remove(listener);
			}
		}

		/// <summary>
		/// Listeners added or removed while dispatching take effect from the next dispatch.
		/// </summary>
		public void dispatchEvent(CoreEvent e)
		{
			if (e == null) return;
			List<EventCallback> list;
			if (e.type == null || !m_Listeners.TryGetValue(e.type, out list) || list.Count == 0) return;
			EventCallback[] copy = list.ToArray();
			for (int i = 0; i < copy.Length; i++) {
				copy[i](e);
			}
		}
	}
}
