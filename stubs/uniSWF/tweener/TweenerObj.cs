// Stand-in for pumpkin.tweener.TweenerObj (UI library not available): one running tween and its callbacks.
using System;
using System.Collections.Generic;
using UnityEngine;
using pumpkin.display;

namespace pumpkin.tweener
{
	public class TweenerObj
	{
		public delegate void Callback();
		public delegate void CallbackWithTarget(DisplayObject target);

		internal readonly object target;
		internal bool removed;

		readonly float time = 1f;
		readonly float delay;
		readonly string transition = "linear";
		readonly List<TweenerVO> props = new List<TweenerVO>();
		readonly List<Action> completeCallbacks = new List<Action>();
		Callback startCallbacks;
		Callback updateCallbacks;
		float elapsed;
		bool started;

		internal TweenerObj(object target, Dictionary<string, object> args)
		{
			this.target = target;
			if (args == null) return;
			foreach (KeyValuePair<string, object> arg in args) {
				switch (arg.Key) {
					case "time": time = Convert.ToSingle(arg.Value); break;
					case "delay": delay = Convert.ToSingle(arg.Value); break;
					case "transition":
						string name = arg.Value == null ? "linear" : arg.Value.ToString();
						if (Tweener.isKnownTransition(name)) {
							transition = name;
						} else {
							Debug.LogWarning("Tweener: unknown transition " + name + ", using linear");
						}
						break;
					default: props.Add(new TweenerVO(arg.Key, arg.Value)); break;
				}
			}
		}

		/// <summary>Called when the tween has reached its end values (several calls add several callbacks).</summary>
		public TweenerObj OnComplete(Callback cb)
		{
			if (cb != null) completeCallbacks.Add(delegate { cb(); });
			return this;
		}

		/// <summary>As OnComplete, with the tweened display object.</summary>
		public TweenerObj OnCompleteWithTarget(CallbackWithTarget cb)
		{
			if (cb != null) completeCallbacks.Add(delegate { cb(target as DisplayObject); });
			return this;
		}

		/// <summary>Called when the delay has passed and the start values are read.</summary>
		public TweenerObj OnStart(Callback cb)
		{
			startCallbacks += cb;
			return this;
		}

		/// <summary>Called after each step that sets the values.</summary>
		public TweenerObj OnUpdate(Callback cb)
		{
			updateCallbacks += cb;
			return this;
		}

		internal bool targetDestroyed()
		{
			UnityEngine.Object obj = target as UnityEngine.Object;
			return !ReferenceEquals(obj, null) && obj == null;
		}

		/// <summary>Advances by dt seconds; true when the tween has ended (end values set).</summary>
		internal bool step(float dt)
		{
			if (targetDestroyed()) return true;
			elapsed += dt;
			float t = elapsed - delay;
			if (t < 0f) return false;
			if (!started) {
				started = true;
				foreach (TweenerVO prop in props) prop.begin(target);
				if (startCallbacks != null) startCallbacks();
				if (removed || targetDestroyed()) return true;
			}
			float p = time > 0f ? Math.Min(1f, t / time) : 1f;
			if (p >= 1f) {
				foreach (TweenerVO prop in props) prop.finish();
			} else {
				float f = Tweener.ease(transition, p);
				foreach (TweenerVO prop in props) prop.apply(f);
			}
			if (updateCallbacks != null) updateCallbacks();
			return p >= 1f;
		}

		internal void complete()
		{
			foreach (Action cb in completeCallbacks) cb();
		}
	}
}
