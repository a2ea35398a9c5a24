// Stand-in for UnityEngine.Coroutine (engine not available): a running coroutine, and the scheduler that resumes it.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Coroutine : YieldInstruction
	{
		internal const int WaitFrame = 0, WaitSeconds = 1, WaitFixed = 2, WaitEndOfFrame = 3, WaitNested = 4, WaitWWW = 5;

		// Every running coroutine, in start order; finished ones are removed at the end of the frame.
		internal static List<Coroutine> s_running = new List<Coroutine>();
		// Counts the scheduler's passes, so a coroutine does not resume in the pass that set its wait.
		static int s_pass;

		internal MonoBehaviour m_owner;
		internal IEnumerator m_routine;
		internal string m_methodName;
		internal bool m_done;
		int m_waitKind;
		int m_waitFrame;
		int m_waitPass;
		double m_resumeAt;
		Coroutine m_nested;
		// The coroutine waiting for this one to end.
		Coroutine m_waiter;
		WWW m_www;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			m_owner = owner;
			m_routine = routine;
			m_methodName = methodName;
		}

		// Runs the routine to its next yield and records what it waits for.
		internal void step()
		{
			bool more;
			try
			{
				more = m_routine.MoveNext();
			}
			catch (Exception e)
			{
				Debug.LogException(e);
				finish();
				return;
			}
			if (m_done) return; // stopped from inside
			if (!more)
			{
				finish();
				return;
			}
			object current = m_routine.Current;
			// Between frames (host code) counts as the end of the previous frame.
			m_waitFrame = EngineHost.s_inFrame ? Time.s_frameCount : Time.s_frameCount - 1;
			m_waitPass = s_pass;
			m_waitKind = WaitFrame;
			if (current is WaitForSeconds)
			{
				m_waitKind = WaitSeconds;
				m_resumeAt = Time.s_time + ((WaitForSeconds)current).m_seconds;
			}
			else if (current is WaitForFixedUpdate)
			{
				m_waitKind = WaitFixed;
			}
			else if (current is WaitForEndOfFrame)
			{
				m_waitKind = WaitEndOfFrame;
			}
			else if (current is Coroutine && !((Coroutine)current).m_done)
			{
				m_waitKind = WaitNested;
				m_nested = (Coroutine)current;
				m_nested.m_waiter = this;
			}
			else if (current is WWW)
			{
				m_waitKind = WaitWWW;
				m_www = (WWW)current;
			}
		}

		// A coroutine that waits for this one goes on at once, as in the engine.
		void finish()
		{
			m_done = true;
			Coroutine waiter = m_waiter;
			m_waiter = null;
			if (waiter != null && !waiter.m_done && ReferenceEquals(waiter.m_nested, this) && !Object.isNull(waiter.m_owner))
			{
				waiter.m_nested = null;
				waiter.step();
			}
		}

		bool ready(int phase)
		{
			switch (m_waitKind)
			{
				case WaitFrame:
					return phase == WaitFrame && m_waitFrame < Time.s_frameCount;
				case WaitSeconds:
					return phase == WaitFrame && m_waitFrame < Time.s_frameCount && Time.s_time >= m_resumeAt - 1e-6;
				case WaitNested:
					return phase == WaitFrame && m_waitFrame < Time.s_frameCount && (m_nested == null || m_nested.m_done || Object.isNull(m_nested.m_owner));
				case WaitWWW:
					return phase == WaitFrame && m_waitFrame < Time.s_frameCount && (m_www == null || m_www.isDone);
				default:
					return phase == m_waitKind;
			}
		}

		// Resumes the coroutines waiting for this point of the frame: WaitFrame (after Update: null,
		// numbers, seconds, nested coroutines, WWW), WaitFixed or WaitEndOfFrame.
		internal static void resume(int phase)
		{
			int pass = ++s_pass;
			int count = s_running.Count;
			for (int i = 0; i < count; i++)
			{
				Coroutine co = s_running[i];
				if (co.m_done) continue;
				if (Object.isNull(co.m_owner))
				{
					co.m_done = true;
					continue;
				}
				if (co.m_waitPass < pass && co.ready(phase)) co.step();
			}
		}

		internal static void removeFinished()
		{
			s_running.RemoveAll(co => co.m_done);
		}
	}
}
