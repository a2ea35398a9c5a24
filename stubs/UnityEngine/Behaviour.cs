// Stand-in for UnityEngine.Behaviour (engine not available): a component that can be enabled and disabled.
namespace UnityEngine
{
	public class Behaviour : Component
	{
		internal bool m_enabled = true;
		// The GameObject has been active at least once (Awake ran for scripts).
		internal bool m_awoken;
		// Enabled on an active GameObject, as last delivered (OnEnable without OnDisable yet).
		internal bool m_live;

		public bool enabled
		{
			get { return m_enabled; }
			set
			{
				if (m_enabled == value) return;
				m_enabled = value;
				updateLive();
			}
		}

		internal void updateLive()
		{
			bool want = m_enabled && m_awoken && !m_destroyed && (object)m_gameObject != null && m_gameObject.m_activeState;
			if (want == m_live) return;
			m_live = want;
			onLiveChanged(want);
		}

		// OnEnable / OnDisable for scripts.
		internal virtual void onLiveChanged(bool live)
		{
		}

		internal override void engineActivate()
		{
			m_awoken = true;
			updateLive();
		}

		internal override void engineDeactivate()
		{
			updateLive();
		}

		internal override void engineDestroy()
		{
			if (m_live)
			{
				m_live = false;
				onLiveChanged(false);
			}
		}

		internal override void copyEngineState(Component original)
		{
			m_enabled = ((Behaviour)original).m_enabled;
		}
	}
}
