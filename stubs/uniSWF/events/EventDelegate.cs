// Stand-in for pumpkin.events.EventDelegate (UI library not available): one registered listener, as the debugger lists it.
using System;
using UnityEngine;

namespace pumpkin.events
{
	public class EventDelegate
	{
		public Delegate delegateCallback;
		public object dispatchType;
		public string functionName;
		public GameObject gameObject;
		public Delegate internalDelegate;
		public object targetObject;
		public bool useCapture;

		internal EventDelegate(string type, EventDispatcher.EventCallback listener, bool useCapture)
		{
			dispatchType = type;
			delegateCallback = listener;
			internalDelegate = listener;
			functionName = listener.Method.Name;
			targetObject = listener.Target;
			Component component = listener.Target as Component;
			if (component != null) gameObject = component.gameObject;
			this.useCapture = useCapture;
		}

		internal EventDispatcher.EventCallback callback
		{
			get { return (EventDispatcher.EventCallback)delegateCallback; }
		}
	}
}
