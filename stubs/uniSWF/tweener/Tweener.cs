// Stand-in for pumpkin.tweener.Tweener (UI library not available): animates numeric fields and properties on the engine's frame loop.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace pumpkin.tweener
{
	public static class Tweener
	{
		public enum TransitionType
		{
			linear,
			easeInQuad, easeOutQuad, easeInOutQuad,
			EaseOutQuad, EaseInOutQuad,
			easeInCubic, easeOutCubic, easeOutCube, easeInOutCubic,
			easeOutQuart,
			easeInSine, easeOutSine,
			easeOutExpo,
			easeInCirc,
			easeInElastic,
			easeInBack, easeOutBack,
			easeOutBounce, EaseOutBounce
		}

		static readonly List<TweenerObj> tweens = new List<TweenerObj>();
		static readonly Action ticker = tick;
		static int lastSeenFrame;

		/// <summary>Pairs of key, value into a dictionary: ("alpha", 1, "time", 0.5f).</summary>
		public static Dictionary<string, object> Hash(params object[] args)
		{
			Dictionary<string, object> hash = new Dictionary<string, object>();
			if (args == null) return hash;
			if (args.Length % 2 != 0) Debug.LogWarning("Tweener.Hash: odd number of arguments, the last one is ignored");
			for (int i = 0; i + 1 < args.Length; i += 2) {
				hash[Convert.ToString(args[i])] = args[i + 1];
			}
			return hash;
		}

		/// <summary>
		/// Tweens the target's members named in args to the given values, over "time" seconds (default 1)
		/// after "delay" seconds, with the "transition" easing (default linear). Start values are read when
		/// the delay has passed.
		/// </summary>
		public static TweenerObj addTween(object target, Dictionary<string, object> args)
		{
			checkReset();
			TweenerObj tween = new TweenerObj(target, args);
			tweens.Add(tween);
			// EngineHost.Reset drops every ticker, so this registers again when needed (AddTicker adds it once).
			EngineHost.AddTicker(ticker);
			return tween;
		}

		/// <summary>Stops every tween on target where it stands; their callbacks are not called.</summary>
		public static void removeTweens(object target)
		{
			checkReset();
			for (int i = tweens.Count - 1; i >= 0; i--) {
				if (ReferenceEquals(tweens[i].target, target)) {
					tweens[i].removed = true;
					tweens.RemoveAt(i);
				}
			}
		}

		// A frame count lower than the last one seen means the engine was reset: the old tweens go.
		static void checkReset()
		{
			int frame = Time.frameCount;
			if (frame < lastSeenFrame) {
				foreach (TweenerObj t in tweens) t.removed = true;
				tweens.Clear();
			}
			lastSeenFrame = frame;
		}

		static void tick()
		{
			checkReset();
			if (tweens.Count == 0) return;
			float dt = Time.deltaTime;
			TweenerObj[] current = tweens.ToArray();
			foreach (TweenerObj tween in current) {
				if (tween.removed) continue;
				try {
					// A callback may have removed the tween (removeTweens): then it does not complete.
					if (!tween.step(dt) || tween.removed) continue;
					tween.removed = true;
					tweens.Remove(tween);
					if (!tween.targetDestroyed()) tween.complete();
				} catch (Exception e) {
					tween.removed = true;
					tweens.Remove(tween);
					Debug.LogError("Tweener: " + e);
				}
			}
		}

		/// <summary>Eased fraction for p in [0, 1], by transition name in either casing ("easeOutCube" is cubic).</summary>
		internal static float ease(string name, float p)
		{
			string n = name.ToLowerInvariant();
			if (n == "linear" || !n.StartsWith("ease")) return p;
			n = n.Substring(4);
			int mode;
			if (n.StartsWith("inout")) { mode = 2; n = n.Substring(5); }
			else if (n.StartsWith("in")) { mode = 0; n = n.Substring(2); }
			else if (n.StartsWith("out")) { mode = 1; n = n.Substring(3); }
			else return p;
			if (mode == 0) return easeIn(n, p);
			if (mode == 1) return 1f - easeIn(n, 1f - p);
			return p < 0.5f ? easeIn(n, 2f * p) / 2f : 1f - easeIn(n, 2f - 2f * p) / 2f;
		}

		internal static bool isKnownTransition(string name)
		{
			string n = name.ToLowerInvariant();
			if (n == "linear") return true;
			foreach (string mode in new[] { "easeinout", "easein", "easeout" }) {
				if (n.StartsWith(mode)) {
					switch (n.Substring(mode.Length)) {
						case "quad": case "cubic": case "cube": case "quart": case "quint": case "sine":
						case "expo": case "circ": case "elastic": case "back": case "bounce":
							return true;
					}
					return false;
				}
			}
			return false;
		}

		static float easeIn(string family, float p)
		{
			switch (family) {
				case "quad": return p * p;
				case "cubic":
				case "cube": return p * p * p;
				case "quart": return p * p * p * p;
				case "quint": return p * p * p * p * p;
				case "sine": return 1f - (float)Math.Cos(p * Math.PI / 2);
				case "expo": return p <= 0f ? 0f : (float)Math.Pow(2, 10 * (p - 1));
				case "circ": return 1f - (float)Math.Sqrt(Math.Max(0f, 1f - p * p));
				case "back": {
					const float s = 1.70158f;
					return p * p * ((s + 1f) * p - s);
				}
				case "elastic": {
					if (p <= 0f || p >= 1f) return p;
					const double period = 0.3;
					return (float)(-Math.Pow(2, 10 * (p - 1)) * Math.Sin((p - 1 - period / 4) * 2 * Math.PI / period));
				}
				case "bounce": return 1f - bounceOut(1f - p);
			}
			return p;
		}

		static float bounceOut(float p)
		{
			const float n = 7.5625f, d = 2.75f;
			if (p < 1f / d) return n * p * p;
			if (p < 2f / d) { p -= 1.5f / d; return n * p * p + 0.75f; }
			if (p < 2.5f / d) { p -= 2.25f / d; return n * p * p + 0.9375f; }
			p -= 2.625f / d;
			return n * p * p + 0.984375f;
		}
	}
}
